/*
 * Holds one daily bonus grant (coins, a power-up with its count, a permanent item and a max flag
 * that defaults to false), with every value fixed by the constructor.
 */
using UnityEngine;

namespace BubbleBirds5.Controller.DailyBonus
{
	using Model.PowerUps;
	using Model.Permanents;
	
	public class Bonus
	{
		public Bonus(int coins, PowerUp powerUp, int powerUpCount, Permanent permanent, bool isMax = false)
		{
			Coins = coins;
			PowerUp = powerUp;
			PowerUpCount = powerUpCount;
			Permanent = permanent;
			IsMax = isMax;
		}
		
		public int Coins{ get; private set; }
		public int PowerUpCount{ get; private set; }
		
		public PowerUp PowerUp{ get; private set; }
		public Permanent Permanent{ get; private set; }
		public bool IsMax{ get; private set; }
	}
}
