using UnityEngine;

public class NGUIScreen_DemoSplash : NGUIScreen_Base
{
  //we have this wrapper to permit other menu actions (eg: demo requires sign-in). Make sure
  //to also call ngui manager's base screen exit function!
  public void OnDismiss()
  {
    // Only hides this object; the manager's screen exit is not called here.
    gameObject.SetActive(false);
  }
}
