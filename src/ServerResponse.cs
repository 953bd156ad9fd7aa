using System.Collections.Generic;

/// <summary>
/// What every call to the game's server hands back.
/// </summary>
public class ServerResponse
{
    public eResponseStatus m_status;
    public Dictionary<string, object> m_data;
}
