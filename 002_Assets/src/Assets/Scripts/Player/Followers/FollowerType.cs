/*
 * Follower kinds, each with an explicit number from 0.
 */
namespace Assets.Scripts.Player.Followers
{
	public enum FollowerType
	{
		Princess = 0,
		Fay = 1,
		Falcon = 2,
		Wizard = 3,
		Elf = 4,
	}
}
