// Stand-in for ironSource's IronSourceError: the code and description of a failed load or show.
public class IronSourceError
{
    private int code;
    private string description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        code = errorCode;
        description = errorDescription;
    }

    public int getErrorCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }
}
