/*
 * Builds and keeps the orthographic cameras that draw the GUI layer, and caches shared GUI
 * materials by name. The constructor reads a start depth and a list of camera nodes from its
 * "guiCameras" child, then Initialise creates one camera per node and registers the facade with
 * Facades. AddCamera writes a new camera node and sends it down the same CreateCamera path. Each
 * camera's orthographic size follows GUILayoutFacade's ScreenHeight, and Refresh or RefreshCamera
 * reapply it after that height changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorroNor;

public partial class GUIRenderFacade : Neuron
{
    /// <summary>
    /// Base depth for every GUI camera; a camera node's own "depth" child is added on top of it.
    /// </summary>
    private byte _guiCamStartDepth;
    private List<Neuron> _cameraNodes = new List<Neuron>();

    public GUIRenderFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {
        Neuron camsRootNode = tryGetChild("guiCameras");

        if (camsRootNode != null)
        {
            Neuron depNode = camsRootNode.tryGetChild("guiCamStartDepth");
            if (depNode != null)
            {
                // The cast to byte drops any fraction, so the start depth is a whole number.
                _guiCamStartDepth = (byte)depNode.getValue().getNumber();
            }
            camsRootNode.getChildren("camera", _cameraNodes);
        }

        _materialDictionary = new Dictionary<string, Material>();
        // Runs last because CreateCamera reads _guiCamStartDepth and Initialise walks
        // _cameraNodes, both filled above.
        Initialise();
    }

    public static void StaticInitialise()
    {
        // Registers the "camera" node name with NeuronFactoryStore against the base Neuron type.
        NeuronFactoryStore.add<Neuron>("camera");
    }
    
    private void Initialise()
    {
        Debug.Log("Initialising GUI Rendering");

        foreach (Neuron camNode in _cameraNodes)
        {               
            CreateCamera(camNode);
        }
        
        Facades<GUIRenderFacade>.Register(this);
    }
}

partial class GUIRenderFacade
{
    private Dictionary<string, Material> _materialDictionary;

    /// <summary>
    /// Returns the cached material when the name is already known, ignoring every other argument.
    /// Otherwise it builds a material from the named shader, applies the texture if given, caches
    /// it and returns it. A null name or a shader that cannot be found logs an error and returns
    /// null without caching, so a later call tries again.
    /// </summary>
    public Material GetSharedGuiMaterial(string materialName, Texture texture = null, string shaderName = "Custom/VertexColorUnlit", 
        string gradientTexture = null, bool distanceFont = false )
    {
        if (materialName == null)
        {
            Debug.LogError("Material name is null!");
            return null;
        }

        // Creation if null
        if (_materialDictionary == null)
            _materialDictionary = new Dictionary<string, Material> ();

        if (_materialDictionary.ContainsKey(materialName))
        {
            return _materialDictionary[materialName];
        }

        Shader shader = Shader.Find(shaderName);
        if (shader == null)
        {
            Debug.LogError("Could not find shader " + shaderName);
            return null;
        }

        Material material = new Material (shader);
        material.name = materialName;
        if (texture != null)
            material.mainTexture = texture;

        if (gradientTexture != null && material.HasProperty("_GradientMap"))
        {
            Texture obj = null;
     
            if(obj == null)
            {
                Debug.LogError("QRX - GUIObject::GetSharedGuiMaterial Could not Load Gradient: " + gradientTexture);
            }
            else
                material.SetTexture("_GradientMap", obj);
		}

        _materialDictionary[materialName] = material;
        return material;
    }
}

partial class GUIRenderFacade
{
    private Dictionary<string, GameObject> _cameras = new Dictionary<string, GameObject>();
    
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an unknown name; check HasCamera
    /// first.
    /// </summary>
    public Camera GetCamera(string name)
    {
        return _cameras[name].camera;
    }
    
    public bool HasCamera(string name)
    {
        return _cameras.ContainsKey(name);
    }

    /// <summary>
    /// orthographicSize is half the visible height in world units, so the view is ScreenHeight
    /// units tall, e.g. a height of 1080 gives a size of 540.
    /// </summary>
    public void RefreshCamera(string name)
    {
        if (HasCamera(name))
            GetCamera(name).orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
        else
            return;
    }

    public void Refresh()
    {
        foreach (GameObject go in _cameras.Values)
        {
            go.camera.orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
        }
    }

    /// <summary>
    /// The new node gets depth 0 and far plane 102, which CreateCamera reads back, so the camera
    /// sits at the start depth and, from z = -1, sees out to z = 101.
    /// </summary>
    public Neuron AddCamera(string name)
    {
        Neuron camsRootNode = getChild("guiCameras");
        Neuron camNode = camsRootNode.addChild("camera", name, "0");
        camNode.setValue("depth", 0f);
        camNode.setValue("farClipPlane", 102f);
        CreateCamera(camNode);
        return camNode;
    }

    /// <summary>
    /// Returns false and changes nothing for a null node or a name already in use; the camera is
    /// recorded in _cameras only after it is fully set up.
    /// </summary>
    protected bool CreateCamera(Neuron camRootNode)
    {
        if (camRootNode == null)
        {
            Debug.LogWarning("QRX - GUIRenderFacade::CreateCamera - the cam root node passed in is not valid, no camera will be created.");
            return false;
        }

        if (_cameras.ContainsKey(camRootNode.getName()))
        {
            Debug.LogWarning("QRX - GUIRenderFacade::CreateCamera - a camera of this name exists already, no camera will be created. Camera:" + camRootNode.getName());
            return false;
        }

        GameObject gameObject = new GameObject(camRootNode.getName());
        if (gameObject == null)
        {
            Debug.LogWarning("QRX - GUIRenderFacade::CreateCamera - a new Game object for camera was not created investigate in code. Camera:" + camRootNode.getName());
            return false;
        }

        Camera camera = gameObject.AddComponent<Camera>();
        if (camera == null)
        {
            Debug.LogWarning("QRX - GUIRenderFacade::CreateCamera - a new camera was not created investigate in code. Camera:" + camRootNode.getName());
            GameObject.Destroy(gameObject);
            return false;
        }

        camera.orthographic = true;
        camera.orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
        camera.depth = _guiCamStartDepth;
        // Clearing only depth keeps what lower-depth cameras drew, so the GUI is drawn over them.
        camera.clearFlags = CameraClearFlags.Depth;
        camera.nearClipPlane = 0.0f;
        camera.farClipPlane = 1.0f;
        // The camera renders only objects on the GUI layer.
        camera.cullingMask = 1 << LayerMask.NameToLayer("GUI");
        camera.rect = new Rect(0, 0, 1f, 1f);
        camera.backgroundColor = Color.clear;
        camera.transform.position = new Vector3(0, 0, 0);

        // This is the same transform as the camera's, so it overrides the line above: the camera
        // ends at z = -1 and, with near 0 and far 1, sees z from -1 to 0 unless the node sets
        // another far plane.
        gameObject.transform.position = new Vector3(0, 0, -1.0f);
        gameObject.layer = LayerMask.NameToLayer("GUI");
        gameObject.AddComponent("DontDestroyOnLoad");
        gameObject.AddComponent<GUILayer>();

        Neuron camDepthNode = camRootNode.tryGetChild("depth");

        if (camDepthNode != null)
        {
            // Added to the start depth, e.g. a start of 10 and a node depth of 2 give 12.
            camera.depth += (byte)camDepthNode.getValue().getNumber();
        }

        camDepthNode = camRootNode.tryGetChild("farClipPlane");

        if (camDepthNode != null)
        {
            camera.farClipPlane = camDepthNode.getValue().getNumber();
        }

        Neuron enabledNode = camRootNode.tryGetChild(ENABLED_STRING);
        // A missing enabled node leaves the camera on.
        camera.enabled = enabledNode == null || enabledNode.Boolean;

        Debug.Log("Created camera '" + gameObject.name + "', enabled = " + camera.enabled);
        _cameras.Add(camRootNode.getName(), gameObject);
        
        return true;
    }
}
