/*
 * Swaps a mesh's shared materials once, on the first frame the object lies in front of the main
 * camera within m_replaceMaxDistance along the camera's view axis. If there is no main camera at
 * start, the component removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MaterialReplacementByViewDistance : MonoBehaviour{
    [SerializeField]
    private float m_replaceMaxDistance = 30;
    [SerializeField]
    private Material[] m_replaceMaterials;
    private bool m_materialsReplaced;
    private MeshRenderer m_renderer;

    private void Start(){
        if (Camera.main == null){
            Destroy(this);
            return;
        }
        m_renderer = GetComponent<MeshRenderer>();
    }
    
    private void Update(){
        if(!m_materialsReplaced){
            Vector3 pos = Camera.main.transform.InverseTransformPoint(transform.position);
            if(pos.z >= 0 && pos.z <= m_replaceMaxDistance){
                Material[] materials = m_renderer.sharedMaterials;
                // Slot i takes m_replaceMaterials[i], so that array needs at least as many entries
                // as the renderer has materials.
                for (int i = 0; i < materials.Length; ++i){
                    materials[i] = m_replaceMaterials[i];
                }
                m_renderer.sharedMaterials = materials;
                m_materialsReplaced = true;
            }
        }   
    }
}
