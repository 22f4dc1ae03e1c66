namespace Game
{
    /// <summary> A GameEntity that takes an active part in the game and is associated with a score. </summary>
    public class ActiveEntity : GameEntity
    {
        public int AssociatedScore { get; set; }
    }
}
