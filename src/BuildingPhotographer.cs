/*
 * Renders a thumbnail for each building definition into Resources/BThumbs, the folder
 * BuildingListItem loads icons from. StartShoot needs a square game view; it hides this object's
 * children and loads the first model. Update then alternates frames, capturing the current model
 * in one frame and moving to the next definition in the following one. Definitions outside the
 * residential, business and service zones are loaded but not captured. Once the index passes the
 * end, the last model is destroyed and the loop stops.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class BuildingPhotographer : MonoBehaviour
{
    int fabIndex = -1; // increase to index through photo shots of exisitng models 	

    GameObject fabGO;
    DSO fabInfo;
    bool doAdvance = false;

    void Start()
    {
    }

    void Update()
    {
        // The run continues only while the index is in range and a model and a definition are
        // loaded; the starting index of -1 means idle.
        if (fabIndex >= 0 && fabIndex < BuildingDefs.infos.Count && fabGO != null && fabInfo != null)
        {
            if (doAdvance)
            {
                fabIndex++;
                UpdateModel();
                doAdvance = false;
                return;
            }

            ZoneType bzone = (ZoneType)fabInfo["type"];
            if (bzone == ZoneType.Residential || bzone == ZoneType.Business || bzone == ZoneType.Service)
            {                
                Debug.Log("Capturing screenshot: " + "/Resources/BThumbs/" + (string)fabInfo["fab"] + ".png");
                Application.CaptureScreenshot(Application.dataPath + "/Resources/BThumbs/" + (string)fabInfo["fab"] + ".png", 1);                
            }

            doAdvance = true;
        }
        else            
        {
            fabInfo = null;

            if (fabGO != null)
                DestroyImmediate(fabGO,true);
        }
    }

    void UpdateModel()
    {        
        if (fabGO != null)
            DestroyImmediate(fabGO, true);

        fabInfo = null;

        if (fabIndex < BuildingDefs.infos.Count)
        {
            fabInfo = BuildingDefs.infos[fabIndex];

            string fabPath = "Prefabs/" + (string)fabInfo["fab"];
            Debug.Log("Instantiate: " + fabPath);
            fabGO = Instantiate(Resources.Load(fabPath)) as GameObject;
            fabGO.transform.SetParent(this.gameObject.transform, false);

            // The model is lowered by a quarter of its rendered height and scaled so that a
            // size-32 lot is shown at 1:1; size 64 gives a scale of 0.5.
            float realSizeY = fabGO.GetComponentInChildren<MeshRenderer>().bounds.size.y / 4.0f;
            fabGO.transform.localPosition = new Vector3(fabGO.transform.localPosition.x, -realSizeY, fabGO.transform.localPosition.z);

            float fabScale = 32f / (int)fabInfo["size"]; // 32 is our "standard" lot size            
            fabGO.transform.localScale = new Vector3(fabScale, fabScale, fabScale);

            Camera.main.backgroundColor = ZoneColors.TypeColor((ZoneType)fabInfo["type"]);
        }
    }

    public void StartShoot()
    {
        if (Screen.width != Screen.height)
        {
            Debug.LogError("Game view isn't set to a square!!!");

        }                   
        else
        {
            Debug.Log("Starting photo shoot!");

            // Creates the output folder if it is absent; CreateDirectory does nothing when the
            // folder already exists.
            System.IO.Directory.CreateDirectory(Application.dataPath + "/Resources/BThumbs");

            // deactivate all child transforms except self
            foreach (Transform aTransform in this.gameObject.GetComponentsInChildren<Transform>(true))
            {
                if (aTransform != this.transform)
                    aTransform.gameObject.SetActive(false);
            }

            fabIndex = 0;
            UpdateModel();            
        }
    }

}
