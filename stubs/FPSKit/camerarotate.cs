// Replacement for the first-person kit's mouse look: the body turns, the camera pitches, recoil kicks and settles.
using UnityEngine;

public class camerarotate : MonoBehaviour
{
    public Transform body;
    public float sensitivity = 3f;
    public float minimumY = -80f;
    public float maximumY = 80f;
    public float recoilsettle = 10f;
    private float _yaw, _pitch, _targetYaw, _targetPitch, _recoil;

    void Start()
    {
        if (!body) body = transform.root;
        _yaw = _targetYaw = body.eulerAngles.y;
    }

    /// MOUSE_SENSITIVITY scales the axes (100 is 1x), MOUSE_SMOOTHING (0 to 100) slows the follow, INVERT_MOUSE flips Y.
    void Update()
    {
        var scale = sensitivity * PlayerPrefs.GetInt("MOUSE_SENSITIVITY", 100) / 100f;
        var invert = PlayerPrefs.GetInt("INVERT_MOUSE", 0) == 1 ? -1f : 1f;
        var follow = 1f - Mathf.Clamp(PlayerPrefs.GetInt("MOUSE_SMOOTHING", 100), 0, 100) / 200f;
        _targetYaw += Input.GetAxis("Mouse X") * scale;
        _targetPitch = Mathf.Clamp(_targetPitch + Input.GetAxis("Mouse Y") * scale * invert, minimumY, maximumY);
        _yaw = Mathf.Lerp(_yaw, _targetYaw, follow);
        _pitch = Mathf.Lerp(_pitch, _targetPitch, follow);
        _recoil = Mathf.MoveTowards(_recoil, 0, recoilsettle * Time.deltaTime);
        body.rotation = Quaternion.Euler(0, _yaw, 0);
        transform.localRotation = Quaternion.Euler(-(_pitch + _recoil), 0, 0);
    }

    public void dorecoil(float amount)
    {
        _recoil += amount;
    }
}
