/*
 * Runs a carousel picking screen. On each location change it refreshes the cash total and
 * breadcrumbs, slides the buttons in, shows the assigned carousel and sets the lock, tick and
 * price icons for the current item. Left and right presses move the carousel's index and refresh
 * those icons. A select either fails with a sound, buys and unlocks the item, or just picks it,
 * then stores the prefab in GameState and closes. Closing runs as a chain: Close sets Closing, a
 * delayed CloseDelay slides the buttons out, and 0.8 s later Close2 sets Finished, which Update
 * turns into a go-back or a follow of GameState.next.
 */
using UnityEngine;

public class CarouselScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds in one paw-flash pulse; FlashCash(3) sets the timer to 3 × 0.7 = 2.1 s, which gives
    /// three pulses.
    /// </summary>
    private const float TIME_PER_FLASH = 0.7f;

    /// <summary>
    /// Set in Start; CarouselScreenLauncher writes screenString and carousel through it before this
    /// screen's location change runs.
    /// </summary>
    public static CarouselScreen Instance;
	
    public GUIEd_Object header;
    public GUIEd_Object selectButton;    
    public GUIEd_Object totalItems;
    public GUIEd_Object cashTotal;
    public GUIEd_Object buyButtonLabel;
    public GUIEd_Object cashIcon;
    public GUIEd_Object cashIconGray;
    public GUIEd_Object tickIcon;
    public GUIEd_Object padlock;
    public GUIEd_Object buyButton;
    public GUIEd_Object backButton;
    public GUIEd_Object pawFlash;
    public GUIEd_Object pawL;
    public GUIEd_Object leftCarousel;
    public GUIEd_Object rightCarousel;
    
    /// <summary>
    /// Breadcrumb marks passed to GameState.UpdateBreadcrumbs on every location change.
    /// </summary>
    public GUIEd_Object[] tick;
    
    /// <summary>
    /// Must be assigned before OnLocationChange, because most methods here use it without a null
    /// check.
    /// </summary>
    [HideInInspector] public Carousel carousel;
    /// <summary>
    /// Link name pushed onto the visit stack when the screen exits forward, so GoBack can return
    /// here.
    /// </summary>
    [HideInInspector] public string screenString = "null";
    /// <summary>
    /// Vector3.zero means no target: Update eases the camera only while this is non-zero.
    /// </summary>
    [HideInInspector] public Vector3 targetCamPos = Vector3.zero;

    /// <summary>
    /// Picks the exit in the Finished state: true goes back, false follows GameState.next.
    /// </summary>
    private bool bBackPressed = false;
    /// <summary>
    /// Seconds left of the paw flash; Update counts it down and clamps it at zero.
    /// </summary>
    private float flashTimer = 0;
    private Transform _mainCam;
    private State state;
    private Vector3 camMoveVel = Vector3.zero;

    public void OnLocationChange(string[] args)
    {
        Debug.Log("Link followed to " + args[1] + " from " + args[0]);
        GameState.Instance.UpdateBreadcrumbs(tick);
        
        //show or hide iconTaskBar
        bool showTaskBar = !carousel.isMainMenu;
        // Arriving from the bonus carousel screen hides the task bar even when the carousel is not
        // the main menu.
        if(args[0] == "CarouselScreenBonus")
        {
            showTaskBar = false;
        }
        // The first Find guards against the task bar child being absent; the second does the
        // toggle.
        if (gameObject.transform.Find("iconTaskBar"))
        {
            gameObject.transform.Find("iconTaskBar").gameObject.SetActive(showTaskBar);
        }

        bBackPressed = false;
        // Waiting is the only state in which ItemSelected acts, and one of the two in which OnBack
        // acts.
        state = State.Waiting;
   
        cashTotal._object.guiText = Facades<GameDataFacade>.Instance.cash.ToString();
        // Show activates every button; UpdateSelection then turns the buy button on or off for the
        // current item, so it must run after Show.
        Show();
        UpdateSelection();
        pawL.gameObject.SetActive(false);
        header.gameObject.SetActive(!carousel.isMainMenu);
        
        // mouse over the centre of the screen fires a rollover event
        pawFlash._object.alpha = 0;
        // Both axes use a strict 100-pixel window around the centre; on a 1024×768 screen x must
        // lie in (412, 612) and y in (284, 484).
        if (Mathf.Abs(Input.mousePosition.x - Screen.width / 2) < 100)
            {
            if (Mathf.Abs(Input.mousePosition.y - Screen.height / 2) < 100)
            {
                ItemRollOver();
            }
        }
        
        if(carousel.isMainMenu)
        {
            GamesMaker.Instance.allDivingBoardsVisible = true;
        }
    }

    void Start()
    {
        // Select, buy and back stay hidden until Show runs.
        Instance = this;
        buttonsVisible = false;
    }

    void Update()
	{
        // Nothing runs unless this screen is the current location, so state changes, the flash and
        // camera easing pause elsewhere.
        if (Facades<FlowFacade>.Instance == null)
			return;
		
        if (Facades<FlowFacade>.Instance.CurrentLocation != "CarouselScreen")
            return;
			
		switch(state)
		{
			case State.Idle: break;
			case State.Selected: break;
			case State.Waiting: break;
			case State.Closing: break;
			case State.Finished: {
				// Dropping to Idle first makes the navigation below run only once per close.
				state = State.Idle;
				if (bBackPressed)
				{
					Screens.Instance.GoBack();
				}
				else
				{
                    // Pushing this screen's link before following GameState.next lets the next
                    // screen go back to it.
                    Screens.Instance.AddLinkToVisitStack(screenString);
					Screens.Instance.FollowLink(GameState.Instance.next);
				}
				} break;
        }
        
        if (flashTimer > 0)
        {
            flashTimer -= Time.deltaTime;
            flashTimer = Mathf.Max(flashTimer, 0);
            // t rises from 0 to 1 within each 0.7 s pulse. With 2.1 s set and 0.2 s gone,
            // flashTimer is 1.9, 1.9 % 0.7 = 0.5 and t ≈ 0.29, so the scale is about 1.14 and
            // alpha about 0.71.
            float t = 1 - (flashTimer % TIME_PER_FLASH) / TIME_PER_FLASH;
            pawFlash.imageScale = Mathf.Lerp(1, 1.5f, t);
            pawFlash._object.alpha = Mathf.Lerp(1, 0, t);
            pawFlash.PollImageProperties();
        }

        // slerp the camera to give parralax effect
        if (targetCamPos != Vector3.zero)
        {
            float smoothTime = 1f;
            // SmoothDamp eases toward the target over about one smoothTime; the 999 cap barely
            // limits speed, and camMoveVel carries the velocity from frame to frame.
            mainCam.position = Vector3.SmoothDamp(mainCam.position, targetCamPos, ref camMoveVel, smoothTime, 999f, Time.deltaTime);
        }
	}
    private Transform mainCam
    {
        get
        {
            // Finds "Main Camera" once and caches it; Unity's overloaded truth test also forces a
            // new lookup if the cached object was destroyed.
            return _mainCam ? _mainCam : _mainCam = GameObject.Find("Main Camera").transform;
        }
    }
    
    public void LeftPressed()
    {
		// Wrapping the index is left to Carousel; UpdateSelection then recomputes lock, tick,
		// price and cash icons.
		if (carousel != null)
			carousel.selectedIndex --;				
		UpdateSelection();

    }
    public void RightPressed()
    {
		if (carousel != null)
			carousel.selectedIndex ++;

		UpdateSelection();
    }
    public void ItemSelected()
    {
        // Gives one selection per visit, since Close moves the state to Closing.
        if (state != State.Waiting)
            return;

        // can the player build the selected item
        if (carousel.isMainMenu && !IsThereAnAreaAvailableForSelectedItemType)
        {
            Facades<AudioFacade>.Instance.PlaySound("failure");
            return;
        }

        // if the player is going to build an item that is a level design, deduct the cash from their total
        // and send them away to build it...
        float closeDelay = 0;
        if (!carousel.isMainMenu && !ownsSelectedItem)
        {
            if (!canAffordSelectedItem)
            {
                // The cash display flashes three pulses whether or not the purchase goes ahead.
                FlashCash(3);
                Facades<AudioFacade>.Instance.PlaySound("failure");
                return;
            }
            else
            {
                FlashCash(3);
                // A 2 s delay keeps the screen up for most of the 2.1 s flash before the buttons
                // slide away.
                closeDelay = 2;

                Facades<GameDataFacade>.Instance.UnlockItem(selectedItem);
                // The balance is read again after the unlock so the label shows the new total.
                cashTotal._object.guiText = Facades<GameDataFacade>.Instance.cash.ToString();
                padlock._object.visible = false;
                Facades<AudioFacade>.Instance.PlaySound("cash");
            }
        }
        else
        {
            Facades<AudioFacade>.Instance.PlaySound("rollover_bedroom");
        }

        if (carousel)
        {
            // refPrefab is the prefab later screens work on; ColourPickerScreen checks its tag
            // when a build finishes.
            GameState.Instance.refPrefab = carousel.selectedItem;
        }

        // the main carousel shows the free build areas for the chosen type, to pick one from
        if (carousel.isMainMenu)
        {
            // The chosen item is passed in to pick which build areas to enable, and they are then
            // made visible for the player to choose from.
            GamesMaker.Instance.EnableBuildAreasWithItemType(carousel.selectedItem);
            GamesMaker.Instance.enabledBuildAreasVisible = true;
        }

        // Close only schedules the closing, so the special-item check below still runs in this
        // frame.
        Close(closeDelay);
        
        // track whether the selected girl's special item has been built
        if (!carousel.isMainMenu)
        {
            // Compares the girl linked to this item's name with the girl chosen on the invite
            // screen.
            if (Facades<GameDataFacade>.Instance.SpecialGirl(selectedItem) ==
                Facades<GameDataFacade>.Instance.selectedGirl)
            {
                GameState.Instance.hasBuiltSpecialItem = true;
                
            }
        }
                
    }

    public void OnBack()
    {
        // Back is refused once a close is under way, so a second exit can't be scheduled.
        if (state != State.Waiting && state != State.Idle)
            return;

        bBackPressed = true;
        Close();
    }
    
    public void ItemRollOver()
    {
        // Only flips the carousel's rolled-over flag; with no carousel nothing happens.
        if (carousel)
        {
            carousel.selectedItemRolledOver = true;
        }
        
            
    }
    
    public void ItemRollOut()
    {
        if (carousel)
        {
            carousel.selectedItemRolledOver = false;
        }
    }
    

    public void Show()
    {
        if (carousel)
        {
            carousel.Show();
        }   
        buttonsVisible = true;

        // ResetPos before each slide restores the layout that a previous close slid away; the
        // buttons then slide in from offsets of ±500 and ±650 over 0.2 s.
        backButton.ResetPos();
        backButton.Slide(Slider.SlideMode.From, -500, -1, 0.2f);
        buyButton.ResetPos();
        buyButton.Slide(Slider.SlideMode.From, 500, -1, 0.2f);
        leftCarousel.ResetPos();
        leftCarousel.Slide(Slider.SlideMode.From, -650, -1, 0.2f);
        rightCarousel.ResetPos();
        rightCarousel.Slide(Slider.SlideMode.From, 650, -1, 0.2f);

    }

    public void Hide()
    {
        if (carousel) carousel.Hide();
    }

    public void Close(float delay = 0)
    {
        state = State.Closing;
        // The select button goes inactive at once so no further picks land during the delay.
        selectButton._object.active = false;

        // CloseDelay is invoked by name, so renaming that method would stop the close chain.
        Invoke("CloseDelay", delay);
    }

    private void CloseDelay()
    {
        Hide();
        padlock._object.visible = false;
        backButton.Slide(Slider.SlideMode.To, -160, -1, 0.05f);
        buyButton.Slide(Slider.SlideMode.To, 160, -1, 0.05f);
        leftCarousel.Slide(Slider.SlideMode.To, -160, -1, 0.05f);
        rightCarousel.Slide(Slider.SlideMode.To, 160, -1, 0.05f);
        // Close2 sets Finished 0.8 s later, after these 0.05 s slides.
        Invoke("Close2", 0.8f);   
    }

    private void Close2()
    {
        state = State.Finished;
    }

    private void UpdateSelection()
    {
        // On the main menu a free build area for the item's type decides padlock, tick and buy
        // button, and price and cash icons stay hidden. Elsewhere ownership and cost decide: an
        // unowned item the player can't afford shows padlock, price, gray cash icon and a locked
        // buy button, and an owned one shows only the tick.
        if (carousel.isMainMenu)
        {
            padlock._object.visible = !IsThereAnAreaAvailableForSelectedItemType;
            tickIcon._object.visible = IsThereAnAreaAvailableForSelectedItemType;

            buyButton._object.active = IsThereAnAreaAvailableForSelectedItemType;
            buyButtonLabel._object.active = false;
            cashIcon._object.visible = false;
            cashIconGray._object.visible = false;

            return;
        }
        else
        {
            padlock._object.visible = !ownsSelectedItem;
            buyButton.GetComponent<Button>().isLocked = !canAffordSelectedItem && !ownsSelectedItem;
            buyButtonLabel._object.active = !ownsSelectedItem;

            // text is offset for some reason
            Vector3 offsetPos = buyButtonLabel.gameObject.transform.FindChild("text").transform.position;
            buyButtonLabel._object.guiText = selectedItemCost.ToString();
            buyButtonLabel.gameObject.transform.FindChild("text").transform.position = offsetPos;

            cashIcon._object.visible = !ownsSelectedItem && canAffordSelectedItem;
            cashIconGray._object.visible = !ownsSelectedItem && !canAffordSelectedItem;

            tickIcon._object.visible = ownsSelectedItem;
            backButton._object.active = true;
        }
    }

    public bool buttonsVisible
    {
        // Write-only: toggles select, buy and back together; UpdateSelection may change buy and
        // back again afterwards.
        set
        {
			selectButton._object.active = value;
			buyButton._object.active = value;
			backButton._object.active = value;
        }
    }

    string selectedItem
    {
        // This and the next three properties query GameDataFacade by item name on every access, so
        // they reflect a purchase immediately.
        get { return carousel.selectedItem.name; }
    }
    int selectedItemCost
    {
        get { return Facades<GameDataFacade>.Instance.GetItemPrice(selectedItem); }
    }
    bool ownsSelectedItem
    {
        get { return Facades<GameDataFacade>.Instance.OwnsItem(selectedItem); }
    }
    bool canAffordSelectedItem
    {
        get { return Facades<GameDataFacade>.Instance.CanAffordItem(selectedItem); }
    }
    private void FlashCash(int times)
    {
        // Calling again in the middle of a flash restarts it at the full length.
        flashTimer = times * TIME_PER_FLASH;
    }

    bool IsThereAnAreaAvailableForSelectedItemType
    {
        // The item's tag serves as its type when asking GamesMaker for a free build area.
        get { return GamesMaker.Instance.IsThereAnAreaAvailableForItemType(carousel.selectedItem.tag); }
    }

    /// <summary>
    /// Idle becomes Waiting on a location change, Closing on Close and Finished after the delays,
    /// then Update returns it to Idle.
    /// </summary>
    enum State   
    {
        Idle,
        Waiting,
        Selected,
        Closing,
        Finished
    }
}
