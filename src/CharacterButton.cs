/*
 * One button in the character panel. BattlePlacement fills its CharacterProperties and calls
 * SetButtonProperties. Pressing it moves the shared outline onto the button and copies the
 * character into MetaData's TempCharacter, which UIGridCell reads when a grid cell is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterButton : MonoBehaviour {

    public CharactersMeta CharacterProperties;
    public Text Name;
    public Text Price;
    public Text HP;
    public Image Icon;
    public GameObject LockedState;
    public Image RankIcon;
    private BattlePlacement BP;

    /// <summary>
    /// BattlePlacement is looked up here, so SelectCharacter needs Start to have run.
    /// </summary>
    void Start()
    {
        BP = FindObjectOfType<BattlePlacement>(); 
    }

    /// <summary>
    /// Labels the button and picks the team's icon, and outside sandbox it locks the button when
    /// the player's rank is too low; RequiredRank 3 with CurrentRank 2 shows the lock and rank
    /// badge and disables the button.
    /// </summary>
    public void SetButtonProperties(string Team)
    {
        Name.text = CharacterProperties.Name;
        Price.text = CharacterProperties.Price.ToString();
        HP.text = CharacterProperties.HP.ToString();

        switch (Team)
        {
            case "TeamA":
                Icon.sprite = CharacterProperties.IconA;
                break;
            case "TeamB":
                Icon.sprite = CharacterProperties.IconB;
                break;
        }

        if (GameManager.Instance.Sandbox)
        {
            LockedState.SetActive(false);
            gameObject.GetComponent<Button>().interactable = true;
        }
        else if(GameManager.Instance.Sandbox == false)
        {
            //If Player has the required Rank to use the Selected character, display it normally.
            if (CharacterProperties.RequiredRank <= SaveData.Instance.CurrentRank)
            {
                LockedState.SetActive(false);
                gameObject.GetComponent<Button>().interactable = true;
            }
            else
            {
                LockedState.SetActive(true);
                gameObject.GetComponent<Button>().interactable = false;
                RankIcon.sprite = MetaData.Instance.GetRankBadge(CharacterProperties.RequiredRank);
            }
        }
    }

    public void SelectCharacter()
    {
        //Show Animator Outline on the Selected Character Button
        BP.OutlineObject.transform.SetParent(gameObject.transform);
        // The negative min and positive max offsets make the outline extend 6 units past each side
        // and 8 past the top and bottom of the button.
        BP.OutlineObject.GetComponent<RectTransform>().offsetMin = new Vector2(-6, -8);
        BP.OutlineObject.GetComponent<RectTransform>().offsetMax = new Vector2(6, 8);
        BP.OutlineObject.SetActive(true);

        AddtoSelection();
    }

    /// <summary>
    /// The icon is taken from the displayed sprite, so the grid cell shows the team-specific icon.
    /// </summary>
    private void AddtoSelection()
    {
        MetaData.Instance.TempCharacter.Price = CharacterProperties.Price;
        MetaData.Instance.TempCharacter.Icon = Icon.sprite;
        MetaData.Instance.TempCharacter.HP = CharacterProperties.HP;
        MetaData.Instance.TempCharacter.RewardXP = CharacterProperties.RewardXP;
        MetaData.Instance.TempCharacter.ObjPrefab = CharacterProperties.Prefab;
        MetaData.Instance.TempCharacter.Type = CharacterProperties.Type;
    }
}
