/*
 * Loads the boots, chest, head and leg part databases, then unloads them and removes itself when a
 * scene named Home loads. A static reference keeps one instance, and later copies are destroyed
 * before they load anything.
 */
using Bus.DAO;
using DAO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BusRush.MiniGame
{
    public class LoaderManager : MonoBehaviour
    {
        private static LoaderManager _loaderManager;
        private void Awake()
        {
            if (_loaderManager == null)
            {
                _loaderManager = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            ADataBase<BootsCustomDataBase, PartCustomData>.Instance.LoadItem();
            ADataBase<ChestCustomDataBase, PartCustomData>.Instance.LoadItem();
            ADataBase<HeadCustomDataBase, PartCustomData>.Instance.LoadItem();
            ADataBase<LegCustomDataBase, PartCustomData>.Instance.LoadItem();

            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        private void OnDestroy()
        {
            // A destroyed duplicate also runs this. Its unsubscribe has no effect because it never
            // subscribed, and the check below leaves the static reference alone.
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            if (_loaderManager == this)
            {
                _loaderManager = null;
            }
        }

        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            // The name must match exactly, with case. Any other scene leaves the data loaded.
            if (arg0.name.Equals("Home"))
            {
                ADataBase<BootsCustomDataBase, PartCustomData>.Instance.UnLoadAllData();
                ADataBase<ChestCustomDataBase, PartCustomData>.Instance.UnLoadAllData();
                ADataBase<HeadCustomDataBase, PartCustomData>.Instance.UnLoadAllData();
                ADataBase<LegCustomDataBase, PartCustomData>.Instance.UnLoadAllData();

                Destroy(gameObject);
            }
        }

    }
}
