/*
 * Keeps the camera's starting x and z and its height offset from the player. It only moves the
 * camera upward, once the player climbs past that offset.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    public Transform _player;

    private Vector3 initialPos;

    private float deltaY;

    private void Start() {
        initialPos = transform.position;
        deltaY = initialPos.y - _player.position.y;
    }

    private void LateUpdate() {
        float playerY = _player.position.y;
        if (transform.position.y - deltaY < playerY) {
            initialPos.y = playerY + deltaY;
            transform.position = initialPos;
        }
    }
}
