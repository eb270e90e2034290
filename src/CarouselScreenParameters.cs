/*
 * Per-carousel settings that CarouselScreenLauncher reads: the carousel, its type and the next
 * link.
 */
using UnityEngine;

public class CarouselScreenParameters : MonoBehaviour
{   
    public enum eCarouselType
    {
        NULL,
        Main,
        Build1,
        Build2,
        Build3,
        Bonus
    }
    
    public Carousel carousel;
    public eCarouselType carouselType;
    public string link = "Null";
}
