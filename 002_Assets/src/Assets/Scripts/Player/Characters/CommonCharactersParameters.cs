/*
 * Holds the shared character settings in one serialized resources asset and exposes them as static
 * read-only properties: dash timings, speed, acceleration and deceleration, the death sparks
 * transform and a list of per-world colors. Every accessor reads through the shared Instance, so
 * callers never keep a reference to the asset.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game;
using UnityEngine;
using Assets.Scripts.Extentions;

namespace Assets.Scripts.Player.Characters
{
	public class CommonCharactersParameters : SingletonResourcesAsset<CommonCharactersParameters>
	{
		[SerializeField]
		private float _dashAccelerationTime;
		[SerializeField]
		private float _dashCruiseTime;
		[SerializeField]
		private float _dashSpeed;
		[SerializeField]
		private float _dashAcceleration;
		[SerializeField]
		private float _dashDeceleration;
		[SerializeField]
		private Transform _deathSparks;
		[SerializeField]
		private List<WorldColorParameters> _worldColorParameters;

		public static float DashAccelerationTime 	=> Instance._dashAccelerationTime;
		public static float DashCruiseTime 			=> Instance._dashCruiseTime;
		public static float DashSpeed               => Instance._dashSpeed;
		public static float DashAcceleration 		=> Instance._dashAcceleration;
		public static float DashDeceleration 		=> Instance._dashDeceleration;
		public static Transform DeathSparks         => Instance._deathSparks;

		/// <summary>
		/// Linear search that returns the first entry whose WorldName matches, so later duplicates
		/// are ignored. If no entry matches, List.Find returns null.
		/// </summary>
		public static WorldColorParameters GetWorldColorParameters(WorldName worldName) =>
			Instance._worldColorParameters.Find(wcp => wcp.WorldName == worldName);
	}

	/// <summary>
	/// One serializable list entry that pairs a world name with a character color and a weapon
	/// color.
	/// </summary>
	[Serializable]
	public class WorldColorParameters
	{
		[SerializeField]
		private Color _characterColor;
		[SerializeField]
		private Color _weaponColor;
		[SerializeField]
		private WorldName _worldName;

		public Color CharacterColor => _characterColor;
		public Color WeaponColor 	=> _weaponColor;
		public WorldName WorldName 	=> _worldName;
	}
}
