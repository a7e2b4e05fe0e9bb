using UnityEngine;

public class Arrow : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // deltaTime keeps 60 degrees per second; at 60 fps, one degree per frame.
        transform.localEulerAngles += new Vector3(0, 60 * Time.deltaTime, 0);
    }
}
