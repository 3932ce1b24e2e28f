/// <summary>
/// Set once the tutorial run has been finished, so that the front end shows the store tutorial
/// once when it opens again.
/// </summary>
public class Tutorial
{
    public static bool tutorialplayed = false;
}
