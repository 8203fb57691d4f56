/*
 * Builds and grows a stack of tower blocks under this object, with a peak piece always sitting on
 * the top block. BuildTower rebuilds the whole stack from the saved tower level, and UpgradeTower
 * adds one block with a rise animation. Both pick block prefabs through TowerCode, where entry n
 * chooses the prefab for the n-th block from the bottom. Both then refresh the day/night sprite
 * controller and reset the player position.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.UI;

namespace Assets.Scripts.HeroTower
{
	public class HeroTower : MonoBehaviour
	{
		public TowerBlock[] Blocks;
		public GameController GameController;
		public int[] TowerCode;
		public List<TowerBlock> Tower;
		public TowerBlock TowerPeak;

		/// <summary>
		/// Looked up on the parent each time it is read, so this object must have a parent
		/// transform.
		/// </summary>
		private DayNightSpritesController DayNightSpritesController
		{
			get { return transform.parent.GetComponent<DayNightSpritesController>(); }
		}

		private void Awake()
		{
			BuildTower();
		}

		public void BuildTower()
		{
			// Existing blocks are destroyed and the list cleared so that repeated calls rebuild
			// the stack instead of adding to it.
			if (Tower.Count > 0)
			{
				for (var i = 0; i <= Tower.Count - 1; i++)
				{
					Tower[i].Destr();
				}
			}

			Tower.Clear();
			var towerLevel = GameData.Tower.CurrentLevel;

			if (towerLevel > 0)
			{
				// TowerCode index 0 is never read here, and Blocks[0] is kept for the peak. For
				// level 3, blocks use Blocks[TowerCode[1]], Blocks[TowerCode[2]] and
				// Blocks[TowerCode[3]], so TowerCode needs at least level + 1 entries.
				Tower.Add(Instantiate(Blocks[TowerCode[1]], transform.position, Quaternion.identity));
				Tower[0].transform.parent = transform;
				for (int i = 1; i < towerLevel; i++)
				{
					Tower.Add(
						Instantiate(Blocks[TowerCode[i + 1]], Tower[Tower.Count - 1].Connection.transform.position,
							Quaternion.identity));
					Tower[i].transform.parent = transform;
				}

				// The peak is parented to the top block so it moves with it.
				TowerPeak = Instantiate(Blocks[0], transform.position, Quaternion.identity);
				TowerPeak.transform.position = Tower[Tower.Count - 1].Connection.transform.position;
				TowerPeak.transform.parent = Tower[Tower.Count - 1].transform;
			}

        	if (DayNightSpritesController != null)
    		{
    			DayNightSpritesController.SeekNewChilds();
    		}

			if (GameController.PlayerCharacter != null)
			{
			    GameController.PlayerCharacter.ResetPosition();
            }
		}

        public void UpgradeTower()
		{
			// The first block and the peak are created together. Every later call only appends a
			// block.
			if (Tower.Count == 0)
			{
				Tower.Add(
					Instantiate(Blocks[TowerCode[1]], transform.position - new Vector3(0, 1.9f, -0.01f), Quaternion.identity));
				TowerPeak = Instantiate(Blocks[0], transform.position, Quaternion.identity);
			}
			else
			{
				Tower.Add(
					Instantiate(Blocks[TowerCode[Tower.Count + 1]], Tower[Tower.Count - 1].Connection.transform.position -new Vector3(0, 1.9f, -0.01f), Quaternion.identity));
			}

			TowerPeak.transform.position = Tower[Tower.Count - 1].Connection.transform.position;
			TowerPeak.transform.parent = Tower[Tower.Count - 1].transform;
			Tower[Tower.Count - 1].transform.parent = transform;
            // Every tower block prefab needs an Animator with a "Rise" state.
            Tower[Tower.Count - 1].GetComponent<Animator>().Play("Rise");

			if (DayNightSpritesController != null)
			{
				DayNightSpritesController.SeekNewChilds();
			}

            // Tower.Count already includes the new block here.
            ShowUnlockable(Tower.Count);

            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(1f, () =>
            {
                GameController.UIController.StartScreenIntro();
                GameController.SetExclam();

            });

            if (GameController.PlayerCharacter != null)
            {
                GameController.PlayerCharacter.ResetPosition();
            }
		}

        private void ShowUnlockable(int num)
        {
            GameController.SetIntroBlock(num);
        }
    }
}
