/*
 * Animates a loading indicator by cycling the child Sprite's UISprite through frames loadingbar1
 * to loadingbar24, one step every 0.05 s.
 */
using UnityEngine;

public class CommPenguin : MonoBehaviour
{
    UISprite spr;

    int count = 0;
    float timer = 0.0f;
    float interval = 0.05f;

    void Awake()
    {    
    }

    void Start()
    {
        GameObject obj_spin = base.gameObject.transform.FindChild("Sprite").gameObject;
        spr = obj_spin.GetComponent<UISprite>();
    }
    
    void Update()
    {
        timer += Time.deltaTime;
        
        if (timer > interval) 
        {
            timer -= interval;

            // After a long frame the timer resets instead of catching up, so at most one animation
            // frame advances per Update.
            if (timer > interval) { timer = 0.0f; }

            count = (count + 1) % 24;
            
            spr.spriteName = "loadingbar" + (count + 1).ToString();
        }
    }
}
