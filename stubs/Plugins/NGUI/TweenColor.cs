// Stands in for NGUI 2.x's TweenColor, the tween that pulses a widget's colour. The game only switches it on and
// off (enabled); it holds no from/to colours or duration and does not change any colour.
using UnityEngine;

public class TweenColor : MonoBehaviour
{
}
