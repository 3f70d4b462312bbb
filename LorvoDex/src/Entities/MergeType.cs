namespace LorvoDex.Entities
{
    /// <summary>
    /// The different merging types for Montages. Shuffle: publishes the elements randomly. Standard: Publishes the elements in the order that they are defined in
    /// </summary>
    public enum MergeType
    {
        Shuffle,
        Standard
    }
}
