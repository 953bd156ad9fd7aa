public enum eResponseStatus
{
    Success,
    Failure,
    NoResponse, // the request got no answer from the server
}
