/// <summary>
/// Called with the HTTP_LOADER message of a finished request: "Status" holds its HttpLoaderCode,
/// "Content" the downloaded text when it succeeded.
/// </summary>
public delegate void HttpLoadAction(Message msg);

public enum HttpLoaderCode
{
    Ok,
    NetError,
    Md5Error,
    SaveError,
}
