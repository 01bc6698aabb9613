/*
 * Serializable pairing of a ball type with its sprite.
 */
using UnityEngine;

[System.Serializable]
public class BallTypeSprite
{
    public BallType Type;
    public Sprite Sprite;
}
