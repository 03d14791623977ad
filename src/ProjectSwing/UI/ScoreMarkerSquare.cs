/*
 * A MonoBehaviour with no members, adding no behaviour of its own.
 */
namespace ProjectSwing.UI
{
    public class ScoreMarkerSquare : UnityEngine.MonoBehaviour
    {
    
    }
}
