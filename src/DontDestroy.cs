/*
 * Keeps its GameObject alive across scene loads, starting from Start.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
