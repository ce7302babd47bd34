/*
 * Initializes the int drop table when edited in the editor and again at Awake.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public DropTable<int> drops;

    private void OnValidate()
    {
        drops.Init();
    }

    void Awake() 
    {
        drops.Init();    
    }
}
