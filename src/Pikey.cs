using UnityEngine;

public class Pikey : Hero {

    
    /// <summary>
    /// Empty Update hides the base Update, so this hero never attacks, gains mp or advances the
    /// level.
    /// </summary>
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

}
