using UnityEngine;

/// <summary>
/// Turns a carousel link into its setup: picks the parameters child, moves the camera for the build
/// stage, then opens the carousel screen.
/// </summary>
public class CarouselScreenLauncher : MonoBehaviour 
{
    public string carouselPrefab = "Null";
    
    // location callbacks    
    public void OnLocationChange(string[] args)
	{
        Debug.Log("Link followed to " + args[1] + " from " + args[0]);

        // record the link for back button
        CarouselScreen.Instance.screenString = args[1];
                
        // The carouselPrefab string must name a direct child of GamesMaker that carries
        // CarouselScreenParameters.
        CarouselScreenParameters carouselParams = GamesMaker.Instance.transform.Find(carouselPrefab).GetComponent<CarouselScreenParameters>();
        
        // assigning the carousel in this case
        CarouselScreen.Instance.carousel = carouselParams.carousel;
       
        // assigning the next link in this case 
        GameState.Instance.buildPhaseCompleteScreen = carouselParams.link;

        // changing the camera postion in this case   
        Transform cam = GameObject.Find("Main Camera").transform;

        switch(carouselParams.carouselType)
        {
            case CarouselScreenParameters.eCarouselType.Main :

                        GameState.Instance.next = carouselParams.link;
                        if (GamesMaker.Instance.selectedBuildArea != null) // returning from a build
                        {
                            GamesMaker.Instance.enabledBuildAreasVisible = false;
                        }
                        // Main waits for the 2 s camera animation; its callback opens the carousel
                        // screen.
                        Facades<GameItemFacade>.Instance.PlayAnimation("Main Camera", "MainCarouselCamera", onCameraAnimationComplete, 2f);
                
            break;

            case CarouselScreenParameters.eCarouselType.Build1 :

                    // if a build area is selected, move the camera to the correct position
                    cam.camera.animation.Stop();
                    TransformLerp cam1TransformLerp = GamesMaker.Instance.GetComponent<TransformLerp>();
                    Transform cam1Pos = GamesMaker.Instance.selectedBuildArea.buildStage1CamPos;
                    // On the first visit the stage 1 pose is taken from the current camera, so
                    // later visits come back to where stage 1 first began.
                    if (!GamesMaker.Instance.selectedBuildArea.hasSetStage1CamPos)
                    {
                        GamesMaker.Instance.selectedBuildArea.hasSetStage1CamPos = true;
                        cam1Pos.transform.position = cam.position;
                        cam1Pos.transform.rotation = cam.rotation;
                    }
                    // The lerp is skipped when the camera is already within 1 mm of the pose. The
                    // screen is opened directly below, so the lerp takes no callback.
                    if (Vector3.Distance(cam1Pos.transform.position, cam.position) > 0.001f && cam1TransformLerp != null)
                    {
                        cam1TransformLerp.Init(cam, cam, cam1Pos, 1);
                    }
                    GameState.Instance.mode = GameState.Mode.Stage1;
                    GameState.Instance.next = "Placement Screen";
                    Facades<FlowFacade>.Instance.FollowLink("Carousel Screen");

            break;
                
            case CarouselScreenParameters.eCarouselType.Build2 :
                    
                    // if a build area is selected, move the camera to the correct position
                    GameObject.Find("Main Camera").camera.animation.Stop();
                    TransformLerp cam2TransformLerp = GamesMaker.Instance.GetComponent<TransformLerp>();
                    if (cam2TransformLerp != null)
                    {
                        // Stages 2 and 3 open the carousel only from the lerp callback. If the
                        // TransformLerp is missing, the screen is never opened.
                        cam2TransformLerp.Init(cam, cam, GamesMaker.Instance.selectedBuildArea.buildStage2CamPos, 1, onCameraAnimationComplete);
                    }
                    GameState.Instance.mode = GameState.Mode.Stage2;
                    GameState.Instance.next = "Placement Screen";

            break;

            case CarouselScreenParameters.eCarouselType.Build3 :
            
                    // if a build area is selected, move the camera to the correct position
                    GameObject.Find("Main Camera").camera.animation.Stop();
                    TransformLerp cam3TransformLerp = GamesMaker.Instance.GetComponent<TransformLerp>();
                    if (cam3TransformLerp != null)
                    {
                        cam3TransformLerp.Init(cam, cam, GamesMaker.Instance.selectedBuildArea.buildStage3CamPos, 1, onCameraAnimationComplete);
                    }
                    GameState.Instance.mode = GameState.Mode.Stage3;
                    GameState.Instance.next = "Placement Screen";

            break;

            case CarouselScreenParameters.eCarouselType.Bonus :

                    GameState.Instance.mode = GameState.Mode.Bonus;
                    GameState.Instance.next = "Placement Screen";
                    // Bonus has no camera move, so it opens the carousel at once.
                    Facades<FlowFacade>.Instance.FollowLink("Carousel Screen");

            break;

            // NULL means the parameters are unset, so the flow returns to the previous screen.
            case CarouselScreenParameters.eCarouselType.NULL:
            
                    Screens.Instance.GoBack();
                
            break;
        }
    }
    
    public void onCameraAnimationComplete()
    {
        Facades<FlowFacade>.Instance.FollowLink("Carousel Screen");
    }
}
