/*
 * The main object of an audio bundle: it carries the bundle's audio info.
 */
using UnityEngine;

namespace BellesWar
{
    public class AudioBundleMain : MonoBehaviour
    {
        public AudioInfo m_info;
    }
}
