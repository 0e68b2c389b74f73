/*
 * One row of the building list. Populate stores the definition and row index, sets the name, loads
 * the thumbnail from Resources/BThumbs by prefab key, and tints the row by zone. Each frame,
 * SetOpacity shows locked buildings at quarter opacity with the button disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildingListItem : MonoBehaviour
{
    public TextMeshProUGUI uTitle;
    public TextMeshProUGUI uDesc;
    public TextMeshProUGUI btnText;
    public TextMeshProUGUI btnCost;
    public Image uIcon;
    public Button uBtn;
    public CanvasGroup cGroup;

    DSO def;
    int index;

    void Start()
    {
        uBtn.gameObject.SetActive(false);
    }

    void Update()
    {
        SetOpacity();
    }

    public void Populate(DSO uDef, int listIndex)
    {
        index = listIndex;
        def = uDef;
        
        uTitle.text = (string)def["name"];
        
        Debug.Log("Setting sprite for: " + uIcon.name);

        string sprPath = "BThumbs/" + (string)def["fab"];
        Debug.Log("sprPath: " + sprPath);
        Sprite newSpr = Resources.Load<Sprite>(sprPath);
        Debug.Log("newSpr: " + newSpr);
        uIcon.overrideSprite = newSpr;

        UpdateVarLbls();
        SetOpacity();

        GetComponent<Image>().color = ZoneColors.TypeColor((ZoneType)def["type"]);
    }

    void SetOpacity()
    {
        // Unlocked rows are fully opaque, and their button is enabled only when coins cover
        // City.CarCost for this row's index.
        if (Player.buildings.ContainsKey((string)def["fab"]))
        {
            cGroup.alpha = 1f;
            uBtn.interactable = (Player.coins >= City.CarCost(index));
        }
        else
        {
            cGroup.alpha = 0.25f;
            uBtn.interactable = false;
        }
    }

    void UpdateVarLbls()
    {
    }

    public void HandleUpgradeButton()
    {
       
    }
}
