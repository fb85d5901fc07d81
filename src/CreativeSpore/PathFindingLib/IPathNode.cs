/*
 * Base path node whose virtual defaults make it impassable, with no neighbors, a move cost of 1
 * and a heuristic of 0; derived types can override these, and the internal fields hold per-node
 * search state.
 */
using CreativeSpore.PathFindingLib;

namespace CreativeSpore.PathFindingLib
{
    public class IPathNode
    {
        internal IPathNode ParentNode;
        internal float Cost;
        internal float Score;
        internal int openTicks;
        internal int closeTicks;

        virtual public bool IsPassable()
        {
            return false;
        }

        virtual public int GetNeighborCount()
        {
            return 0;
        }

        virtual public IPathNode GetNeighbor(int idx)
        {
            return null;
        }

        virtual public float GetNeigborMovingCost(int neigborIdx)
        {
            return 1f;
        }

        virtual public float GetHeuristic()
        {
            return 0f;
        }
    }
}
