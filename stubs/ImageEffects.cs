// Stand-in for the legacy Standard Assets image effects. It is not the package: nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class ColorCorrectionCurves : PostEffectsBase
    {
    }
}
