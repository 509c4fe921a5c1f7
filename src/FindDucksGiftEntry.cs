/// <summary>
/// Map button of the find-ducks gift promotion.
/// </summary>
public class FindDucksGiftEntry : MapButtonEntry
{
}
