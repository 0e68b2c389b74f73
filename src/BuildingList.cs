/*
 * Builds a list, once at startup, of every residential, business and service building definition
 * and counts how many the player has unlocked. Each entry is a BuildingListItem prefab populated
 * with its definition and position. The content panel is then resized to fit all entries with its
 * y position reset to 0, and the title shows unlocked out of total.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Displays complete list of buildings and how many the player has unlocked
public class BuildingList : MonoBehaviour
{
    public GameObject ContentGO;
    public TextMeshProUGUI TitleText;

    void Start()
    {
        // The design-time placeholder item is removed at once, so only the generated items stay
        // under the content panel.
        DestroyImmediate(ContentGO.GetComponentInChildren<BuildingListItem>().gameObject);

        // Create an instance of the item prefab and initialize it, add to the UI view
        UnityEngine.Object itemResource = Resources.Load("Prefabs/BuildingListItemFab");
        GameObject instItem = null;
        int cnt = 0;
        int unlockCnt = 0;

        for (int i = 0; i < BuildingDefs.infos.Count; i++)
        {
            DSO bdef = BuildingDefs.infos[i];            
            ZoneType bzone = (ZoneType)bdef["type"];

            if (bzone == ZoneType.Residential || bzone == ZoneType.Business || bzone == ZoneType.Service)
            {
                // A building counts as unlocked when its prefab key is in Player.buildings.
                if (Player.buildings.ContainsKey((string)bdef["fab"]))
                    unlockCnt++;

                instItem = Instantiate(itemResource) as GameObject;
                instItem.GetComponent<BuildingListItem>().Populate(bdef, cnt);
                instItem.transform.SetParent(ContentGO.transform, false);
                cnt++;
            }
        }

        if (instItem != null)
        {
            float itemHeight = instItem.GetComponent<LayoutElement>().preferredHeight + ContentGO.GetComponent<VerticalLayoutGroup>().spacing;
            Debug.Log("itemHeight: " + itemHeight.ToString());

            // Adjust list height to display all
            RectTransform rectTrans = ContentGO.GetComponent<RectTransform>();
            // Height is row height plus spacing, times the row count: 20 rows of 100 with spacing
            // 10 give 2200.
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, itemHeight * cnt);
            Vector3 lPos = rectTrans.localPosition;
            rectTrans.localPosition = new Vector3(lPos.x, 0, lPos.z);
        }

        TitleText.text = "Unlocked Buildings\n<size=-10><color=#777777>" + unlockCnt.ToString() + " of " + cnt.ToString();
    }

    void Update()
    {

    }

    public void CloseTapped()
    {        
        Hud.instance.showingMenu = null;
        Hud.instance.HideButtons(false);
        Destroy(this.gameObject);
    }
}
