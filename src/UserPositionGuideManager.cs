/*
 * Each frame, while the eye tracker singleton exists and the current controller is a
 * TobiiController, the eye markers are placed on a 1920-wide canvas from normalised positions. A
 * central box is coloured by the user's distance, and a prompt is shown. The user counts as
 * captured only within the 0.35 to 0.64 distance band with both markers inside the box; losing the
 * eyes for over two seconds forces not captured. The captured flag drives a tick or cross icon
 * through two coroutines that cancel each other. currentStatus stops the same animation from
 * restarting every frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserPositionGuideManager : MonoBehaviour
{
    /// <summary>
    /// NOT_SET is the starting value, so the first SetStatus call always animates.
    /// </summary>
    public enum UserPositionGuideStatus
    {
        NOT_SET,
        TICK,
        CROSS
    }

    public Transform leftEyeUserPositionGuidePoint;
    public Transform rightEyeUserPositionGuidePoint;
    public Transform positionBoxHelper;
    public Transform status;

    public TextMeshProUGUI promptText;
    /// <summary>
    /// Index 0 is the good-distance colour; the box blends toward 1 and then 2 as the user moves
    /// further out of the good band.
    /// </summary>
    public Color[] positionHelperColours;

    public Canvas localCanvas;

    /// <summary>
    /// Seconds since both eye points were last invalid together; it resets to 0 whenever at least
    /// one is valid.
    /// </summary>
    private float notDetectedTimer;
    /// <summary>
    /// Kept across frames, so while the eyes are lost for up to two seconds the last result still
    /// drives the icon.
    /// </summary>
    private bool capturedStatus;
    /// <summary>
    /// Index 0 is the tick sprite, index 1 the cross.
    /// </summary>
    public Sprite[] statusSprites;

    /// <summary>
    /// Non-null while that animation runs; each animation stops the other when it starts.
    /// </summary>
    private Coroutine statusAnimateTick;
    private Coroutine statusAnimateCross;
    private UserPositionGuideStatus currentStatus;

    void Start()
    {
        // Hidden until the first status animation scales it up.
        status.localScale = Vector3.zero;
    }

    void Update()
    {
        if (Singleton<ZingTobiiEyeTracker>.InstanceCreated())
        {
            // The reference height is derived for a 1920 width at the current aspect ratio, so the
            // marker positions below use the same units.
            localCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920));

            if (Singleton<GameSystem>.Instance.GetControllerType() == GameSystem.ControllerType.Tobii)
            {
                TobiiController tobiiController = (TobiiController)Singleton<GameSystem>.Instance.GetCurrentController();

                // x is negated to mirror the marker, and both axes are halved because the canvas
                // spans from minus half to plus half its size. For example, a normalised x of 0.5
                // gives -480.
                leftEyeUserPositionGuidePoint.localPosition = new Vector3(1920f * -tobiiController.GetNormalisedUserGuideDisplayPosition(ControllerBase.UserPositionGuidePointType.LEFT).x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * tobiiController.GetNormalisedUserGuideDisplayPosition(ControllerBase.UserPositionGuidePointType.LEFT).y / 2, 0);
                rightEyeUserPositionGuidePoint.localPosition = new Vector3(1920f * -tobiiController.GetNormalisedUserGuideDisplayPosition(ControllerBase.UserPositionGuidePointType.RIGHT).x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * tobiiController.GetNormalisedUserGuideDisplayPosition(ControllerBase.UserPositionGuidePointType.RIGHT).y / 2, 0);

                if (!tobiiController.IsBothUserPositionGuidePointsInvalid())
                {
                    notDetectedTimer = 0;

                    // Bands: under 0.2 too close, 0.2 to 0.35 slightly close, 0.35 to 0.64 good,
                    // 0.64 to 0.78 slightly far, 0.78 and above too far.
                    float average = tobiiController.GetAverageNormalisedTrackBoxDistanceForEyes();
                    if (average < .2f)
                    {
                        // For example, an average of 0.1 gives (0.2-0.1)/0.2 = 0.5, halfway
                        // between colours 1 and 2; colour 2 is reached at 0.
                        SetPositionBoxHelperColour(positionHelperColours[1], positionHelperColours[2], 0f, .2f, average);
                        SetPromptText("You are too close\nMove back and keep your eyes as central in the box as possible");
                        capturedStatus = false;
                    }
                    else if (average >= .2f && average < .35f)
                    {
                        // At 0.35 the blend factor is 0 and gives colour 0; at 0.2 it is 1 and
                        // gives colour 1, so the colour runs on smoothly from the band below.
                        SetPositionBoxHelperColour(positionHelperColours[0], positionHelperColours[1], .2f, .35f, average);
                        SetPromptText("You are slightly too close\nMove back and keep your eyes as central in the box as possible");
                        capturedStatus = false;
                    }
                    else if (average >= .35f && average < .64f)
                    {
                        positionBoxHelper.GetComponent<Image>().color = positionHelperColours[0];
                        SetPromptText("You are the right distance away from the eye tracker\nKeep your eyes as central in the box as possible");
                        capturedStatus = true;
                    }
                    else if (average >= .64f && average < .78f)
                    {
                        // At 0.64 the box is colour 0, and at 0.78 it is colour 1.
                        SetPositionBoxHelperColour(positionHelperColours[1], positionHelperColours[0], .64f, .78f, average);
                        SetPromptText("You are slightly too far away\nMove forward and keep your eyes as central in the box as possible");
                        capturedStatus = false;
                    }
                    else if (average >= .78f)
                    {
                        SetPositionBoxHelperColour(positionHelperColours[2], positionHelperColours[1], .78f, 1, average);
                        positionBoxHelper.GetComponent<Image>().color = Color.Lerp(positionHelperColours[2], positionHelperColours[1], (1 - average) / (1 - .78f));
                        SetPromptText("You are too far away\nMove forward and keep your eyes as central in the box as possible");
                        capturedStatus = false;
                    }

                    // Checked after the distance bands, so this prompt replaces the distance
                    // prompt.
                    if (!IsBothEyesInPositionBoxHelper())
                    {
                        SetPromptText("Both of your eyes need to show inside the central box");
                        capturedStatus = false;
                    }
                }
                else
                {
                    notDetectedTimer += Time.deltaTime;
                }

                // Checked last, so after more than two seconds without both eyes this prompt wins.
                if (notDetectedTimer > 2)
                {
                    SetPromptText("Both of your eyes can not be detected by the eye tracker");
                    capturedStatus = false;
                }

                // Called every frame; SetStatus itself ignores a state that is already shown or
                // animating.
                SetStatus(capturedStatus);

                // Each marker turns red on its own when that eye's point is invalid.
                leftEyeUserPositionGuidePoint.GetComponent<Image>().color = tobiiController.IsUserPositionGuidePointValid(ControllerBase.UserPositionGuidePointType.LEFT) ? Color.white : Color.red;
                rightEyeUserPositionGuidePoint.GetComponent<Image>().color = tobiiController.IsUserPositionGuidePointValid(ControllerBase.UserPositionGuidePointType.RIGHT) ? Color.white : Color.red;
            }
        }
    }

    private void SetPositionBoxHelperColour(Color colour1, Color colour2, float min, float max, float compare)
    {
        // Clamping keeps averages outside 0 to 1 at the ends before the blend ratio is taken.
        compare = Mathf.Clamp(compare, 0, 1);
        positionBoxHelper.GetComponent<Image>().color = Color.Lerp(colour1, colour2, (max - compare) / (max - min));
    }

    private void SetPromptText(string text)
    {
        promptText.text = text;
    }

    private void ClearPromptText()
    {
        SetPromptText("");
    }

    /// <summary>
    /// An animation starts only if none of that kind is running and the icon does not already show
    /// that state.
    /// </summary>
    private void SetStatus(bool tick)
    {
        if (tick)
        {
            if (statusAnimateTick == null && currentStatus != UserPositionGuideStatus.TICK)
            {
                statusAnimateTick = StartCoroutine(AnimateTickStatus(4));
            }
        }
        else if (statusAnimateCross == null && currentStatus != UserPositionGuideStatus.CROSS)
        {
            statusAnimateCross = StartCoroutine(AnimateCrossStatus(4));
        }
    }

    /// <summary>
    /// Shrinks from the current scale to 0, swaps the sprite, grows to 1, overshoots to 1.2 and
    /// settles at 1. currentStatus changes only at the end, so a switch midway leaves the previous
    /// value.
    /// </summary>
    IEnumerator AnimateTickStatus(float speed = 1)
    {
        if (statusAnimateCross != null)
        {
            StopCoroutine(statusAnimateCross);
            statusAnimateCross = null;
        }

        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, status.localScale.x, 0, speed));
        status.GetComponent<Image>().sprite = statusSprites[0];
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, 0, 1, speed));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, 1, 1.2f, speed));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, 1.2f, 1, speed));
        currentStatus = UserPositionGuideStatus.TICK;
        statusAnimateTick = null;
    }

    /// <summary>
    /// Same sequence as the tick animation with the cross sprite; it stops a running tick animation
    /// first.
    /// </summary>
    IEnumerator AnimateCrossStatus(float speed = 1)
    {
        if (statusAnimateTick != null)
        {
            StopCoroutine(statusAnimateTick);
            statusAnimateTick = null;
        }

        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, status.localScale.x, 0, speed));
        status.GetComponent<Image>().sprite = statusSprites[1];
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, 0, 1, speed));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, 1, 1.2f, speed));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(status.gameObject, 1.2f, 1, speed));
        currentStatus = UserPositionGuideStatus.CROSS;
        statusAnimateCross = null;
    }

    private bool IsBothEyesInPositionBoxHelper()
    {
        return IsLeftEyeInPositionBoxHelper() && IsRightEyeInPositionBoxHelper();
    }

    /// <summary>
    /// Rect.Contains tests the marker's local position against the box's rect, so the result is
    /// meaningful only when both share the same parent space.
    /// </summary>
    private bool IsLeftEyeInPositionBoxHelper()
    {
        return positionBoxHelper.GetComponent<RectTransform>().rect.Contains(leftEyeUserPositionGuidePoint.localPosition);
    }

    private bool IsRightEyeInPositionBoxHelper()
    {
        return positionBoxHelper.GetComponent<RectTransform>().rect.Contains(rightEyeUserPositionGuidePoint.localPosition);
    }
}
