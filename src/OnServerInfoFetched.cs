/// <summary>
/// Callback that receives a CurrentServerInfo; Platform.GetServerInfo takes it as its success
/// handler.
/// </summary>
public delegate void OnServerInfoFetched(CurrentServerInfo info);
