using UnityEngine;

/// <summary>
/// Floats a helper sprite up and down between its start and a small offset.
/// </summary>
public class SpriteLerp : MonoBehaviour
{
    public float speed = 0.5f;
    public Vector3 offset = new Vector3(0, 10, 0);
    private Vector3 startPos;
    private float t;

    private void Start()
    {
        startPos = transform.localPosition;
    }

    private void Update()
    {
        t += Time.deltaTime * speed;
        transform.localPosition = Vector3.Lerp(startPos, startPos + offset, Mathf.PingPong(t, 1));
    }
}
