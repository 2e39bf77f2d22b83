using UnityEngine;

namespace PopStarArcade
{
}
