/*
 * Shows the card's back instead of its front whenever a ray from the main camera to
 * targetFacePoint passes through the card's collider. The check runs every frame, in the editor
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BetterCardRotation : MonoBehaviour
{
    public RectTransform CardFront;
    public RectTransform CardBack;
    public Transform targetFacePoint;
    public Collider col;

    private bool showingBack = false; // false means showing face, true means showing back
    private void Update()
    {
        RaycastHit[] hit;
        hit = Physics.RaycastAll(Camera.main.transform.position, (-Camera.main.transform.position + targetFacePoint.position).normalized, (-Camera.main.transform.position + targetFacePoint.position).magnitude);
        bool hitIt = false;
        for (int i = 0; i < hit.Length; i++)
        {
            if (hit[i].collider == col)
                hitIt = true;
        }
        // The panels are switched only when the hit result differs from the side shown, so frames
        // with no change do nothing.
        if (hitIt != showingBack)
        {
            showingBack = hitIt;
            if (showingBack)
            {
                CardFront.gameObject.SetActive(false);
                CardBack.gameObject.SetActive(true);
            }
            else
            {
                CardFront.gameObject.SetActive(true);
                CardBack.gameObject.SetActive(false);
            }

        }
    }
}
