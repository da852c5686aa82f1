/// <summary>
/// Camera views: ThirdPerson shares Default's value, so only FirstPerson differs from it.
/// </summary>
public enum CameraMode
{
    Default,
    ThirdPerson = Default,
    FirstPerson
}
