// Stand-in for Simple Waypoint System (SWS): a path as its waypoint transforms. Not the makers' code.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints = new Transform[0];
    }
}
