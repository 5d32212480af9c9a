// Stands in for the iTween animation add-on for Unity: MoveTo sets the position at once.
using UnityEngine;

public class iTween
{
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        target.transform.position = position;
    }
}
