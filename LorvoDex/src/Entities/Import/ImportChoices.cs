/*
 * The values are Skip 0, CreateNew 1, MatchId 3 and MatchIdentifier 4; no member takes 2.
 */
namespace LorvoDex.Entities.Import
{
    public enum ImportChoices
    {
        Skip = 0,
        CreateNew,
        MatchId = 3,
        MatchIdentifier
    }
}
