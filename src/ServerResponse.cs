/// <summary>
/// What every call to the game's server hands back.
/// </summary>
public class ServerResponse
{
    public eResponseStatus m_status;
    public object m_data; // the answer's JSON object, a Dictionary<string, object>
}
