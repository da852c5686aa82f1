/*
 * Each frame casts one ray, alternating left and right at ±angle around forward, against the
 * "Buildings" layer. It calls PlayWhizby at the hit point when that point lies farther than
 * distanceThreshold from the previous whizby point on the same side. Each side then waits
 * MIN_WHIZ_DEBOUNCE_PER_SIDE seconds before it can trigger again.
 */
using UnityEngine;

public class WhizTrigger : MonoBehaviour
{
  private static float MIN_WHIZ_DEBOUNCE_PER_SIDE = 0.15f;
  
  public float rayDistance = 50f;
  
  [Range(0f,90f)]
  public float angle = 45f;
  
  public float distanceThreshold = 5f;
  
  private Vector3 lastHitLeft;
  
  private Vector3 lastHitRight;

  private bool testLeft;
  
  private float leftDebounce;
  
  private float rightDebounce;
  
  private Transform _transform;
  
  private void Awake()
  {
    _transform = this.transform;
    // Both reference points start at the object's own position, so the first building hit farther
    // than distanceThreshold away triggers.
    this.lastHitLeft = _transform.position;
    this.lastHitRight = _transform.position;
  }
  
  private void Update()
  {
    float time = Time.time;

    if (testLeft)
    {
      if (time > this.leftDebounce && this.TestRay(ref lastHitLeft, -angle))
      {
        this.leftDebounce = time + MIN_WHIZ_DEBOUNCE_PER_SIDE;
      }
    }
    else
    {
      if (time > this.rightDebounce && this.TestRay(ref lastHitRight, angle))
      {
        this.rightDebounce = time + MIN_WHIZ_DEBOUNCE_PER_SIDE;
      }
    }
    // Alternating means each side is tested only every other frame.
    testLeft = !testLeft;
  }
  
  private bool TestRay(ref Vector3 test, float testAngle)
  {
    Vector3 ray = Quaternion.Euler(0f, testAngle, 0f) * _transform.forward;

    RaycastHit hit;
        
    // Shifting 1 by the layer index builds a mask that hits only the "Buildings" layer.
    if (Physics.Raycast(_transform.position, ray, out hit, rayDistance, 1 << LayerMask.NameToLayer("Buildings")))
    {
      // With a threshold of 5, a last hit at (0,0,10) and a new hit at (0,0,13) are 3 apart, so
      // nothing plays while the ray slides along the same wall.
      if (Vector3.Distance(test, hit.point) > distanceThreshold)
      {
        test = hit.point;

        GameState.Instance().spawnManager.PlayWhizby(hit.point, 0f);
        
        return true;
      }
    }
    
    return false;
  }
  
  void OnDrawGizmos()
  {
    Vector3 ray = Quaternion.Euler(0f, -angle, 0f) * this.transform.forward;
    Gizmos.DrawRay(this.transform.position, ray * rayDistance);
    
    ray = Quaternion.Euler(0f, angle, 0f) * this.transform.forward;
    Gizmos.DrawRay(this.transform.position, ray * rayDistance);
  }
}
