/*
 * Reacts to each scene load by unloading every UIDataBase entry whose id is neither on the
 * GUIManager stack nor in that scene's ignore list, then frees unused assets. After that it reads
 * the ui of each id in the scene's force-load list. The sceneLoaded handler is registered in
 * Start, so scene loads that happen before Start are not handled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Bus.DAO;

public class GUIMemoryControl : MonoBehaviour
{
	[SerializeField] private UIDataBase m_uiDataBase;
	[SerializeField] private UI.GUIManager m_guiManager;
	[SerializeField] private UIForced[] m_forceLoadInterfaces;
	[SerializeField] private UIForced[] m_ignoreUnloadInterfaces;

	// Use this for initialization
    void Start()
    {
        SceneManager.sceneLoaded += SceneLoadedEvent;
    }

    [System.Serializable]
    class UIForced
    {
        [SerializeField]
        public string sceneName;
        [SerializeField]
        public int[] uiIds;
    }

    private void SceneLoadedEvent(Scene scene, LoadSceneMode loadSceneMode)
    {
        List<int> guiStackIds = new List<int>();
        // Get current guiStackId to check then not destroy
        //Get UI To Ignore
        if (m_guiManager != null && m_guiManager.guiStack != null) {
            guiStackIds.AddRange(m_guiManager.guiStack);
        }
        //Doing UnLoad all data of UIDataBase not include in GUIStackIds
        UIForced ignoreUnloadIntrerfaces = m_ignoreUnloadInterfaces.Where(x => x.sceneName.Equals(scene.name)).FirstOrDefault();
        // Only the first ignore entry whose sceneName matches is used, so a second entry for the
        // same scene has no effect.
        if (ignoreUnloadIntrerfaces != null) {
            guiStackIds.AddRange(ignoreUnloadIntrerfaces.uiIds);
        }
        // An id may be kept twice, once from the stack and once from the ignore list; Contains
        // makes the duplicate harmless.
        UnLoadAllUIs(guiStackIds);
        // Load ForceUI For Current Scene
        UIForced scenForceLoad = m_forceLoadInterfaces.Where(x => x.sceneName.Equals(scene.name)).FirstOrDefault();
        if (scenForceLoad != null)
        {
            // This runs after the unload, so a forced id that was just unloaded is read again.
            LoadUIs(scenForceLoad);
        }
    }

    private void LoadUIs(UIForced uIForced)
    {
        // Load All Interface of Current Scene
        UI.GUIBase tmp = null;
        for (int i = uIForced.uiIds.Length-1; i >=0 ; i--)
        {
            tmp = m_uiDataBase.GetDataById(uIForced.uiIds[i]).ui;
        }
    }

    private void UnLoadAllUIs()
    {
        m_uiDataBase.UnLoadAllData();
    }

    private void UnLoadAllUIs(List<int> ignoreIds)
    {
        // Unload All UI With IgnoreIds
        List<UIData> removes = m_uiDataBase.data.Where(x => !ignoreIds.Contains(x.id)).ToList();
        // removes is a materialized list, so UnloadAll on an entry cannot disturb the Where query
        // over m_uiDataBase.data.
        for (int i = removes.Count - 1; i >= 0; i--)
        {
            removes[i].UnloadAll();
        }
        // This is called once after every entry is unloaded, so assets those entries released can
        // be freed together.
        Resources.UnloadUnusedAssets();
    }

}
