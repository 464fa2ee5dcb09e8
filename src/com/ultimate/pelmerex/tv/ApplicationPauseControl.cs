/*
 * Empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class ApplicationPauseControl : MonoBehaviour
    {
    }
}
