/*
 * Rebuilds the editor mesh of a UModeler component on the same object during Awake, in edit mode
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixUModelerMesh : MonoBehaviour
{
    void Awake()
    {
        var umod = GetComponent<tripolygon.UModeler.UModeler>();
        if (umod != null)
            umod.BuildEdMesh();
    }
   
}
