using UnityEngine;

/// <summary>
/// A block of a level: what a ball's hit (or an explosion's), a collision and the player's contact
/// do to it. Level counts the blocks through this interface.
/// </summary>
public interface IBlock {
    void OnBallHit (bool isExplosion = true);
    void OnCollision (Collision collision);
    void OnPlayerHit ();
}
