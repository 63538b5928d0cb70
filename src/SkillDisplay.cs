/*
 * Shows one skill's icon, name and value (model.X) from a ServiceSkillData, looked up through the
 * card manager. IsHighlighted tints both texts yellow or white.
 */
using CardBabies.Utils;
using TMPro;
using UnityEngine;

public class SkillDisplay : MonoBehaviour
{
    public tk2dSprite Icon;
    public TextMeshPro NameText;
    public TextMeshPro ValueText;
    bool _IsHighlighted;

    public ServiceSkillData model { get; private set; }

    public bool IsHighlighted
    {
        get
        {
            return _IsHighlighted;
        }

        set
        {
            // The texts are recolored only when the value changes; either text may be unassigned.
            if (_IsHighlighted != value)
            {
                _IsHighlighted = value;

                if (_IsHighlighted)
                {
                    if (NameText != null) NameText.color = Color.yellow;
                    if (ValueText != null) ValueText.color = Color.yellow;
                }
                else
                {
                    if (NameText != null) NameText.color = Color.white;
                    if (ValueText != null) ValueText.color = Color.white;
                }
            }
        }
    }

    public void Init(ServiceSkillData skillData)
    {
        model = skillData;

        // The icon and name both come from the card manager, keyed by SkillID.
        ScreenUtil.SetSprite(Icon, Managers.Card.getSkillIcon(model.SkillID), "placeholderSkillIcon");

        if (NameText != null) NameText.text = Managers.Card.getSkillName(model.SkillID);
        if (ValueText != null) ValueText.text = model.X.ToString();
    }
}
