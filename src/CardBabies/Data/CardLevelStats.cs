/*
 * Holds one card level's attack and skills, plus a health value scaled by the player's combat
 * health modifier on every read.
 */
using DorvaDex.Data;
using System.Collections.Generic;

namespace CardBabies.Data
{
    public class CardLevelStats : XmlObject
    {
        public CardLevelStats()
        {
            Skills = new List<ServiceSkillData>();
        }

        public int Level { get; set; }
        public int Attack { get; set; }
        public List<ServiceSkillData> Skills { get; set; }

		private int _health = 0;
		public int Health { 
		    get {
				// The stored value is unscaled. For example, 10 × 1.25 = 12.5, and Math.Round
				// rounds the midpoint to even, giving 12.
				return (int)System.Math.Round(_health * Managers.Player.CombatHealthMod);
			}
			set {
				_health = value;
			}
		}
    }
}
