using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour 
{

    /// <summary>
    /// Both cubes get the same relative yoyo move. cubeA uses the shortcut extension and cubeB the
    /// generic getter/setter form.
    /// </summary>
    public Transform cubeA, cubeB;

    void Start()
    {
        // Init runs before any tween is created so its options apply. Safe mode is on, recycling
        // is off, and only errors are logged.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        /* Through an object extension - cubeA.DOMove (.. - is transform of a gameobject. */
        cubeA.DOMove(new Vector3(-2, 2, 0), 
                                    1f, 
                                    false) // SnapInt (isSnapping) optional parameter
              .SetRelative() // Makes ENDVALUE operate as relative to the transform - 
               .SetLoops(-1, // LOOPS (how many times the tweening will be played, -1 is infinite) ->
                         LoopType.Yoyo); // LOOPTYPE -> Yoyo plays the tween forward and then backward on each loop.

        /* Through the static method DOTween.<animationType> (spawns a tween to a object through 
        ** a getter (representing a start) and a setter(representing an end of the tween). */
        DOTween.To(()=> cubeB.position,    // Object position represents a start of the tweening.
                    x=>cubeB.position = x, // Sets object position to a endValue - END of the tweening.
                    new Vector3(-2, 2, 0), 1f) // Equivalent as the one via extension method above.
                .SetRelative()
                .SetLoops(-1, LoopType.Yoyo);


    }
}
