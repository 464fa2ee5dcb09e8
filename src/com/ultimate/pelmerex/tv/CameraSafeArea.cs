/*
 * Empty component; RequireComponent makes Unity add a Camera alongside it.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    [RequireComponent(typeof(Camera))]
    public class CameraSafeArea : MonoBehaviour
    {
    }
}
