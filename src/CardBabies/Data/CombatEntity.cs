using UnityEngine;
using System;
using CardBabies.Data;

namespace CardBabies.Data
{
	/// <summary>
	/// A unit on the board; the sign of UID tells what it is: positive is a card, negative is the
	/// hero, and zero is neither.
	/// </summary>
	public class CombatEntity
	{

		public int UID { get; private set; }
		public int CardID;
		public string Name = String.Empty;
		public int MaxHealth;
		public int Attack;
		public int AttackBoost;
		public int AttackWeaken;
		public int Level = 1;

		public int Health { get; set; }
		public int TurnsToActivate = 1;

		/// <value>
		/// Whether this combat entity represents a card (and thus their UID is positive)
		/// </value>
		public bool isCard
		{
			get
			{
				return UID > 0;
			}
		}

		/// <value>
		/// Whether this combat entity represents a hero (a.k.a, the commander)
		/// </value>
		public bool isHero
		{
			get
			{
				return UID < 0;
			}
		}

		/// <summary>
		/// An empty slot has zero health and leaves all stats at their defaults.
		/// </summary>
		public CombatEntity(int UID) //EmptyCard
		{
			this.UID = UID;
			this.Health = 0;
		}

		//cards
		public CombatEntity(int UID, int CardID, int Health, int Attack, int Level)
		{
			// MaxHealth starts equal to Health so later damage can be measured against it.
			this.UID = UID;
			this.CardID = CardID;
			this.Health = Health;
			this.MaxHealth = Health;
			this.Attack = Attack;
			this.Level = Level;
		}

		//hero
		public CombatEntity(int UID, int CardID, int Health, string Name, int Level)
		{
			// Heroes get a name but no attack value.
			this.UID = UID;
			this.CardID = CardID;
			this.Health = Health;
			this.MaxHealth = Health;
			this.Name = Name;
			this.Level = Level;
		}
	}
}
