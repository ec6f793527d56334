// Stand-in for Prime31's AbstractManager: the plugin managers' MonoBehaviour base, a plain shell.
using UnityEngine;

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
    }
}
