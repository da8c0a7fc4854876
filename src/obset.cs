using UnityEngine;

public class obset : MonoBehaviour
{
    public obset()
    {

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void deleteself()
    {
        // Removes only this component. The GameObject itself stays.
        Destroy(this);
    }
}
