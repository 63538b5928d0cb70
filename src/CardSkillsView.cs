/*
 * Lists a card's skills and trait in a panel of up to four skill rows plus one trait row. It
 * gathers each distinct skill from the given level up to the card's max level, noting the first
 * level where each appears. It then fills the rows as unlocked or locked. Last, it resizes the
 * view to fit the visible rows. Rows are found by child name under "Panel", so the prefab must
 * have Skill1 to Skill4 and Trait, each with Text and Icon children; skill rows also need a Lock
 * child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using UnityEngine.UI;

public class CardSkillsView : MonoBehaviour
{
	public CardSkillsView()
	{
	}

	/// <summary>
	/// Locked skills are shown too, and the title is not forced visible.
	/// </summary>
	public void showSkillsForCard(int cardID, int level)
	{
		showSkillsForCard(cardID, level, true);
	}

	public void showSkillsForCard(int cardID, int level, bool showLocked, bool showTitle = false)
	{
		Card card = Managers.Card.GetCardByID(cardID);
		string text = card.Trait;
		List<ServiceSkillData> list = new List<ServiceSkillData>();
		Hashtable hashtable = new Hashtable();
		// Scanning starts at the current level. A skill already owned is therefore recorded at
		// that level, and later-only skills at the first later level that has them.
		for (int i = level; i <= card.maxLevel; i++) {
			List<ServiceSkillData> skills = Managers.Card.GetCardStats(cardID, i).Skills;
			for (int j = 0; j < skills.Count; j++) {
				if (!hashtable.ContainsKey(keyForSkill(skills[j]))) {
					hashtable [keyForSkill(skills [j])] = i;
					list.Add(skills [j]);
				}
			}
		}
		// Only the first four distinct skills found get a row; any others are dropped.
		int num = Mathf.Min(list.Count, 4);
		Transform transform = base.transform.FindChild("Panel");
	
		// Every row is hidden first, so rows left over from an earlier call don't stay visible.
		transform.FindChild("Skill1").gameObject.SetActive(false);
		transform.FindChild("Skill2").gameObject.SetActive(false);
		transform.FindChild("Skill3").gameObject.SetActive(false);
		transform.FindChild("Skill4").gameObject.SetActive(false);
		transform.FindChild("Trait").gameObject.SetActive(false);
		List<string> list2 = new List<string>();
		List<string> list3 = new List<string>();
		int num2 = 0;
		for (int j = 0; j < num; j++) {
			int num3 = (int)hashtable [keyForSkill(list [j])];
			string text2 = Managers.Card.getSkillDisplay(cardID, list[j].SkillID, num3, true);
			if (text2 == string.Empty) {
				text2 = "Unknown Skill";
			}

			list2.Add(text2);
			list3.Add(Managers.Card.getSkillIcon(list[j].SkillID));
		}

		for (int j = 1; j <= num; j++) {
			Transform transform2 = transform.FindChild("Skill" + j);
			if (list3 [j - 1] != string.Empty) {
				transform2.FindChild("Icon").GetComponent<Image>().sprite = Managers.Sprite.getSpriteByName(list3[j - 1]);
			}

			int num4 = (int)hashtable [keyForSkill(list [j - 1])];
			// A recorded level is never below the current level, so this test passes only for
			// skills found at the current level.
			if (level >= num4) {
				transform2.gameObject.SetActive(true);
				num2++;
				transform2.FindChild("Text").GetComponent<Text>().text = list2[j - 1];
				transform2.FindChild("Text").GetComponent<Text>().color = new Color(0f, 0f, 0f, 1f);
				transform2.FindChild("Lock").gameObject.SetActive(false);
			} else if (showLocked) {
				transform2.gameObject.SetActive(true);
				num2++;
				// For example, a skill first found at level 5 reads "Name (lvl. 5)".
				transform2.FindChild("Text").GetComponent<Text>().text = list2[j - 1] + " (lvl. " + num4 + ")";
				transform2.FindChild("Text").GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
				transform2.FindChild("Lock").gameObject.SetActive(true);
			}
		}

		if (text != string.Empty) {
			Transform transform3 = transform.FindChild("Trait");
			transform3.gameObject.SetActive(true);
			num2++;
			transform3.FindChild("Text").GetComponent<Text>().text = text;
			string icon = Managers.Card.GetTraitByID(text).Icon;
			if (icon != string.Empty) {
				transform3.FindChild("Icon").GetComponent<Image>().sprite = Managers.Sprite.getSpriteByName(icon);
			}
			else {
				transform3.FindChild("Icon").GetComponent<Image>().sprite = Managers.Sprite.getSpriteByName("placeholderSkillIcon");
			}
		}

		// The height is 20 plus 40 per visible row. For example, three skills plus a trait gives
		// 20 + 160 = 180.
		base.transform.GetComponent<RectTransform>().sizeDelta = new Vector3(base.transform.GetComponent<RectTransform>().sizeDelta.x, (float)(20 + 40 * num2));
		// The panel is hidden when nothing is visible, unless showTitle keeps it on.
		transform.gameObject.SetActive(num2 > 0 || showTitle);
	}

	/// <summary>
	/// The same SkillID with a different X counts as a separate skill. For example, SkillID 5 with
	/// X 2 gives "5_2".
	/// </summary>
	private string keyForSkill(ServiceSkillData skill)
	{
		return skill.SkillID + "_" + skill.X;
	}
}
