/*
 * Fades the alpha of the target object's UISprite between alphaFrom and alphaTo over the inherited
 * time, driven by the hover and press state that the base class sets. Update finds the sprite
 * lazily. While an animation runs, it interpolates from the moment the event fired, toward alphaTo
 * when isStart is true and back toward alphaFrom otherwise. OnEnable resets alpha to alphaFrom,
 * but only once the sprite has been found.
 */
using UnityEngine;

public class NguiButtonAlphaChanger : NguiButtonChanger {

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float alphaFrom;


    private UISprite sprite;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float alphaTo = 1.0f;

    private void OnEnable()
    {
        if (sprite != null)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alphaFrom);
        }
    }

    void Start () {
	
	}

    void Update()
    {

        if (sprite == null)
        {
            if (targetObject == null)
            {
                return;
            }
            sprite = targetObject.GetComponent<UISprite>();
            if (sprite == null)
            {
                return;
            }
        }
        if (isAnimation == true)
        {
            float nowTime = Time.realtimeSinceStartup - frameTime;
            float alpha = 0;
            if (isStart == true)
            {
                // Alpha is linear in real time, so a fade from 0 to 1 over 0.2 s gives 0.5 after
                // 0.1 s. The check below clamps at the target in either direction and ends the
                // animation.
                alpha = alphaFrom + (alphaTo - alphaFrom) / time * nowTime;
                if ((alpha >= alphaTo && alphaFrom <= alphaTo) || (alpha <= alphaTo && alphaFrom > alphaTo))
                {
                    alpha = alphaTo;
                    isAnimation = false;
                }
            }
            else
            {

                // The reverse fade starts from alphaTo, not from the current alpha, so an
                // interrupted fade-in jumps to alphaTo before fading back.
                alpha = alphaTo - (alphaTo - alphaFrom) / time * nowTime;

                if ((alpha <= alphaFrom && alphaFrom <= alphaTo) || (alpha >= alphaFrom && alphaFrom > alphaTo))
                {
                    alpha = alphaFrom;
                    isAnimation = false;
                }
            }

            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }
    }
}
