// Small working replacement for the A* pathfinding package (namespace Pathfinding): a Seeker finds
// the shortest way over a grid of unit nodes, centred on whole coordinates, around the colliders
// of the layers the host names.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public class Seeker : MonoBehaviour
    {
        public string[] obstacleLayers = { "Obstructed" };
        const int maxNodes = 10000; // the search's bound where no walls close the way

        // The search ends within the call, so the seeker is always done.
        public bool IsDone() => true;

        public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var from = new Vector2Int(Mathf.RoundToInt(start.x), Mathf.RoundToInt(start.y));
            var to = new Vector2Int(Mathf.RoundToInt(end.x), Mathf.RoundToInt(end.y));
            var came = new Dictionary<Vector2Int, Vector2Int> { [from] = from };
            var open = new Queue<Vector2Int>();
            open.Enqueue(from);
            while (open.Count > 0 && !came.ContainsKey(to) && came.Count < maxNodes)
            {
                Vector2Int n = open.Dequeue();
                foreach (var next in new[] { new Vector2Int(n.x + 1, n.y), new Vector2Int(n.x - 1, n.y), new Vector2Int(n.x, n.y + 1), new Vector2Int(n.x, n.y - 1) })
                    if (!came.ContainsKey(next) && Physics2D.OverlapPoint(new Vector2(next.x, next.y), LayerMask.GetMask(obstacleLayers)) == null)
                    {
                        came[next] = n;
                        open.Enqueue(next);
                    }
            }
            var path = new Path { error = !came.ContainsKey(to) };
            if (!path.error)
            {
                path.vectorPath.Add(end);
                for (Vector2Int n = to; !n.Equals(from); n = came[n]) path.vectorPath.Insert(0, new Vector3(n.x, n.y));
                path.vectorPath.Insert(0, start);
            }
            callback(path);
        }
    }
}
