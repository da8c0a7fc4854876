using UnityEngine;

public class ui_settlep : MonoBehaviour
{
    public ui_settlep()
    {

    }
    // Start is called before the first frame update
    void Start()
    {
    }

    public void endp()
    {
        // Removes the whole popup object, not just this component.
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
