/*
 * After waiting one frame so each ChangeStateMenuButton has run Awake, reorders children by their
 * remote-config positions, but only when the count of positioned buttons equals the child count.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class GUIOrderButtons : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return null;
        var list = gameObject.GetComponentsInChildren<ChangeStateMenuButton>(true).Where(x => x.serverPos != -1).OrderBy(x => x.serverPos).ToList();
        if (list.Count == transform.childCount)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].transform.SetSiblingIndex(list[i].serverPos);
            }
        }

    }
}
