/*
 * Scales a UI element to 1.2× in 0.1 s while the left button is held over it. It plays the tween
 * backwards when the cursor leaves it or the button is released.
 */
using DG.Tweening;
using UnityEngine;

public class MouseHint : MonoBehaviour
{
    private bool isActive;
    private Tween DownUpAct;

    public void SetActive(bool act)
    {
        isActive = act;
    }

    // Use this for initialization
    void Start()
    {
        isActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isActive)
            return;
        if (Input.GetMouseButton(0))
        {
            RectTransform trans = transform as RectTransform;
            if (RectTransformUtility.RectangleContainsScreenPoint(trans, Input.mousePosition, Camera.main))
            {
                if (DownUpAct == null)
                {
                    // The tween is built once with auto-kill off so it can be replayed in both
                    // directions. Its target is fixed at 1.2× the scale at the first press.
                    DownUpAct = transform.DOScale(transform.localScale * 1.2f, 0.1f);
                    DownUpAct.SetAutoKill(false);
                }
                else
                    DownUpAct.PlayForward();
            }
            else
            {
                if (DownUpAct != null)
                    DownUpAct.PlayBackwards();
            }
        }

        if (Input.GetMouseButtonUp(0) && DownUpAct != null)
        {
            DownUpAct.PlayBackwards();
        }
    }
}
