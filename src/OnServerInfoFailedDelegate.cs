/// <summary>
/// Callback that receives a message string; Platform.GetServerInfo takes it as its failure handler.
/// </summary>
public delegate void OnServerInfoFailedDelegate(string message);
