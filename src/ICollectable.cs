/// <summary>
/// Something the ball or the player picks up on contact.
/// </summary>
public interface ICollectable {
    void Collected ();
    void DestroySelf ();
}
