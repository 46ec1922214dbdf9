/// <summary>
/// Request envelope wrapping the move payload under a data field.
/// </summary>
[System.Serializable]
public class MoveExploreRequest
{
    public MoveExploreRequestData data;
}
