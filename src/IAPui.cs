/*
 * Drives four Animator-backed overlays for purchase progress, restore progress, purchase success
 * and purchase failure, and each one appears by playing its "Show" state. The purchasing and
 * restoring overlays track whether they are showing, so their end calls play "Hide" only after a
 * matching start.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPui : MonoBehaviour {

    public Animator anim_purchasing, anim_restoring, anim_purchase_success, anim_purchase_failure;

    private bool showing_purchasing = false;
    private bool showing_restoring = false;

	// Purchasing animation
    public void PlayPurchaseStart()
    {
        showing_purchasing = true;

        anim_purchasing.Play("Show");
    }
    public void PlayPurchaseEnd()
    {
        // Repeated end calls do nothing. "Hide" is played from normalized time 0 on layer 0, so it
        // restarts from its beginning.
        if (!showing_purchasing)    return;
        
        showing_purchasing = false;
        anim_purchasing.Play("Hide", 0, 0);
    }

	// Restore animation
    public void PlayRestoreStart()
    {
        showing_restoring = true;

        anim_restoring.Play("Show");
    }
    public void PlayRestoreEnd()
    {
        if (!showing_restoring) return;

        showing_restoring = false;
        anim_restoring.Play("Hide", 0, 0);
    }

	// Success animation
    public void PlayPurchaseSuccess()
    {
        anim_purchase_success.Play("Show");
    }

    public void PlayPurchaseFailure()
    {
        anim_purchase_failure.Play("Show");
    }
}
