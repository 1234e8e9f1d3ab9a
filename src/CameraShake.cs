using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    // for camera 
    public IEnumerator ScreenShake(float duration, float magnitude)
    {
        Vector3 originalPos = transform.localPosition;
        
        float elapsed = 0f;
        
        while (elapsed < duration)
        {
            // add random to x and y axel so the camera moves randomly around
            float x = Random.Range(-1f, 1f) * magnitude;
            float y =  Random.Range(-1f, 1f) * magnitude;

            // x and y are replaced by the random offset, not added to the original, so the shake
            // is around the local origin while z is kept.
            transform.localPosition = new Vector3(x, y, originalPos.z);
            elapsed += Time.deltaTime;

            yield return null;

        }

        // Restored after the loop so the shake leaves no lasting offset.
        transform.localPosition = originalPos; // back to original position
        
    }
}
