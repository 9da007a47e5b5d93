/*
 * Builds a scene-switching menu. Awake adds one item per build-settings scene and keeps the
 * existing children after them. Start marks the active scene's item with a checkbox. A pick either
 * loads the named scene or quits. Each created item carries the action LoadScene and the scene
 * file name as its value.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.UIElements;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class uiMenuScene : MonoBehaviour
{
    public GameObject sceneMenuPrefab;

    void Awake()
    {
        // Saves every child except index 0 before the buttons are added, so those children can be
        // moved behind the buttons. This needs at least one child, because with none the array
        // size would be -1.
        GameObject[] children = new GameObject[transform.childCount-1];
        for (int i = 1; i<transform.childCount; i++)
        {
            children[i-1] = transform.GetChild(i).gameObject;
        }

        for (int i = 0; i<SceneManager.sceneCountInBuildSettings; i++)
        {
            string n = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
            string label = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));

            // The label keeps only the text before the first underscore: "Demo_v2" shows as
            // "Demo", while value keeps "Demo_v2" for loading.
            if (label.Contains("_")) 
            {
                label = label.Split("_")[0];
            }

            GameObject btn = Instantiate(sceneMenuPrefab, transform);
            btn.name = label;
            // The prefab's second child holds the TMP_Text label.
            btn.transform.GetChild(1).GetComponent<TMP_Text>().text = label;
            btn.GetComponent<uiMenuItem>().menu = this.GetComponent<uiMenu>();
            btn.GetComponent<uiMenuItem>().action = "LoadScene";
            btn.GetComponent<uiMenuItem>().value = n;
        }

        // Moving the saved children to the end, in their original order, places the new scene
        // buttons directly after child 0.
        for (int i = 0; i<children.Length; i++)
        {
            children[i].transform.SetAsLastSibling();
        }
    }

    public void Start()
    {
        var active = SceneManager.GetActiveScene().name;

        // Every LoadScene item that has a checkbox is cleared first. Then the item whose value
        // equals the active scene's name turns white.
        for (int i=0;i<this.transform.childCount; i++)
        {
            if(this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>() != null )
            {
                if( this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().action=="LoadScene" && this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox!=null )
                {
                    this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.clear;
                }

                if( this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().action=="LoadScene" && this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().value==active && this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox!=null )
                {
                    this.transform.GetChild(i).gameObject.GetComponent<uiMenuItem>().checkbox.color = Color.white;
                }
            }
        }
    }

    public void uiMenuSelected(GameObject who)
    {
        var action = who.GetComponent<uiMenuItem>().action;
        var value = who.GetComponent<uiMenuItem>().value;
        
        Debug.Log("uiMenuScene "+action+"="+value);

        if (who.GetComponent<uiMenuItem>().action=="LoadScene")
        {
            string name = who.GetComponent<uiMenuItem>().value;
            // An empty value reloads the current scene.
            if( name=="" ) { name = SceneManager.GetActiveScene().name; }

            Debug.Log("LoadScene:"+name);
            SceneManager.LoadScene(name);
        }

        if (who.GetComponent<uiMenuItem>().action=="Quit")
        {
            Application.Quit();
        }    
    }
}
