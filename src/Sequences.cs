using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{

    public Transform target;

    void Start()
    {
        // Insert reads Duration() at that point, which is 1s of move plus the joined rotate, then
        // 1s of scale, so 2s. The X move therefore spans the whole sequence, and four yoyo loops
        // end at the start.
        Sequence mySequence = DOTween.Sequence();

        /* Object extension method for the named transform - moves it 
        * on the Y axis to 2 with a duration of 1 second. */
        mySequence.Append(target.DOMoveY(2, 1));

        /* Another object extension method - for the named transform - sequentioning -
         * calling it at the same time as the previous tween (known as joined tween). */
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 
                                        duration:1f, 
                                        mode:RotateMode.Fast));

        /* Simple object extension method - scales the transform on the Y axis. */
        mySequence.Append(target.DOScaleY(0.2f, 1));

        /* Form for seting a start of the sequence, using an object extension
         * setting the RELATIVE position to 4 and setting the duration to a 
         * value of currently playing sequence. */
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());

        /* Setting a loops to a sequence -> Loops 4 times, and it tweens 
         * reverted to the starting position -> yoyo. */
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
