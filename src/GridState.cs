// Individual grid square's state (i.e. wall or no wall)
public enum GridState
{
    /// <summary>
    /// Grid cell blocked by a wall.
    /// </summary>
    OBSTRUCTED,
    Walkable
}
