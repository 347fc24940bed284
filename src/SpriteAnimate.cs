/*
 * Plays a named sprite collection from SpriteAnimationManager on this object's Image, either
 * looping or bouncing between the ends, and optionally mirrored. Start reads the frame count and
 * shows the first frame. Update then advances frames on a timer that is scaled by the speed set
 * through SetSpriteSpeed and halted by SetPaused.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimate : MonoBehaviour {

    public string spriteCollectionNeeded;
    public float spriteAnimationTime;
    public bool reverseAnimationAtEnd;
    public bool playAnimationInReverse;

    float spriteTimer;
    float spriteInterval;
    float spriteSpeed = 1f;

    bool initialised;
    bool reversed;
    bool spritePaused;

    int spriteIndex;
    int numberOfSprites;

    // Use this for initialization
    void Start ()
    {
        numberOfSprites = SpriteAnimationManager.GetNumberOfSpritesInCollection(spriteCollectionNeeded);

        ChangeSprite();

        // Each frame lasts an equal share of the total, so 1 second over 10 sprites gives 0.1
        // seconds per sprite.
        spriteInterval = spriteAnimationTime / numberOfSprites;

        initialised = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (initialised)
        {
            if (!spritePaused)
            {
                if (spriteTimer > spriteInterval)
                {
                    ChangeSpriteIndex();
                    ChangeSprite();

                    // The timer restarts at zero instead of carrying over the excess, so frames
                    // run slightly longer than the interval.
                    spriteTimer = 0f;
                }

                spriteTimer += Time.deltaTime * spriteSpeed;
            }
        }
    }

    public void ChangeSpriteIndex()
    {
        // With bouncing on and 4 sprites, indices run 0,1,2,3,2,1,0,1, so the end frames are not
        // repeated.
        if (reverseAnimationAtEnd)
        {
            if (!reversed)
            {
                if (spriteIndex == numberOfSprites - 1)
                {
                    reversed = true;
                    spriteIndex--;
                }
                else
                {
                    spriteIndex++;
                }
            }
            else
            {
                if (spriteIndex == 0)
                {
                    reversed = false;
                    spriteIndex++;
                }
                else
                {
                    spriteIndex--;
                }
            }
        }
        else
        {
            if (spriteIndex == numberOfSprites - 1)
                spriteIndex = 0;
            else
                spriteIndex++;
        }
    }

    void ChangeSprite()
    {
        Image image = GetComponent<Image>();

        // Reverse playback mirrors the index, so index 0 shows the last sprite.
        image.sprite = SpriteAnimationManager.GetSpriteForAnimation(spriteCollectionNeeded, playAnimationInReverse ? (numberOfSprites - 1 - spriteIndex) : spriteIndex); 

        // Enabling here lets the Image start hidden until its first sprite is assigned.
        image.enabled = true;
    }

    public void SetColour(Color colour)
    {
        GetComponent<Image>().color = colour;
    }

    public void SetSpriteSpeed(float speed)
    {
        spriteSpeed = speed;
    }

    public void SetPaused(bool paused)
    {
        spritePaused = paused;
    }
}
