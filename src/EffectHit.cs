/*
 * Plays a sprite list once at a position, showing the next sprite each time Tick has accumulated
 * frame seconds, then deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectHit : Effect
{
    List<Sprite> sprites;
    SpriteRenderer spriteRenderer;
    int index;
    float timer;
    public float frame;
    // Use this for initialization
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetEffect(Vector3 position, List<Sprite> _sprites)
    {
        gameObject.SetActive(true);
        transform.localPosition = position;
        sprites = _sprites;
        // Needs a non-empty list; resetting timer and index lets a reused object replay from the
        // start.
        spriteRenderer.sprite = sprites[0];
        timer = 0;
        index = 0;
    }

    public override void Tick()
    {
        timer = timer + Time.deltaTime;
        if (frame <= timer)
        {
            timer = 0;
            if (index + 1 < sprites.Count)
            {
                spriteRenderer.sprite = sprites[++index];
            }
            else
            {
                // The last sprite stays for a full interval, so three sprites deactivate after
                // three frame intervals.
                gameObject.SetActive(false);
            }
        }
    }

}
