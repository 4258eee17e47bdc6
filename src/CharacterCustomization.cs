/*
 * Shows one configured character by switching on one body mesh and one head among prebuilt
 * children of a rig, then dressing them with textures, clothing materials and a tattoo-blended
 * body texture. Awake caches the head bone and body group. Start builds the per-mesh material slot
 * table and applies any configuration stored before it ran. SetConfiguration or BuildCustomization
 * swap in a whole configuration, while the OnChange and Change methods edit single fields of the
 * shared configuration and reapply only the affected part. Most helpers assume that current, the
 * active model and the active head are already set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterCustomization : MonoBehaviour
{
    public GameObject root;
    public Material blitMaterial;
    /// <summary>
    /// Configuration being displayed; every changer reads and edits it in place, so it must be set
    /// before any of them is called.
    /// </summary>
    private CharacterCustomConfiguration current;
    private Transform headRoot;
    private Transform modelGroup;
    private GameObject _currentModel;
    private GameObject _currentHead;
    /// <summary>
    /// Material slot positions for one body mesh; the defaults 0 to 3 remain when a mesh has no
    /// material with the matching name.
    /// </summary>
    private class MaterialIndexes
    {
        public int glovesMaterialIndex = 0;
        public int bootsMaterialIndex = 1;
        public int pantsMaterialIndex = 2;
        public int mainMaterialIndex = 3;
    }
    /// <summary>
    /// Keyed by body mesh child name and filled once in Start.
    /// </summary>
    private Dictionary<string, MaterialIndexes> materialDict;

    /// <summary>
    /// Set by Start; before that, SetConfiguration only stores the configuration and Start applies
    /// it.
    /// </summary>
    private bool started = false;
    /// <summary>
    /// Blended body texture owned by this component, created on the first tattoo composite, reused
    /// afterwards and destroyed in OnDestroy.
    /// </summary>
    private Texture2D _bodyTexture = null;

    public bool normalizeNames = false;

    public bool disableChildOnStart = true;

    #region Public-Static
    /// <summary>
    /// Example: modelType "M1" and bodyness "B2" give "mixamo:M1_B2", the name of a child of the
    /// model group; ChangeModel passes bodytype here.
    /// </summary>
    public static string BuildBodyModelName(string modelType, string bodyness)
    {
        return string.Format("mixamo:{0}_{1}", modelType, bodyness);
    }

    public static string BuildBodyTextureName(string modelName, string massName, string raceName)
    {
        return string.Format("{0}_{1}_{2}", modelName, massName, raceName);
    }

    /// <summary>
    /// Example: model "M1" and mass "B2" give "M1_B2_NM"; unlike the texture name, race is not part
    /// of it.
    /// </summary>
    public static string BuildBodyNormalmapName(string modelName, string massName)
    {
        return string.Format("{0}_{1}_NM", modelName, massName);
    }
    #endregion

    #region Public-Methods
    /// <summary>
    /// Head meshes and their parts are named with the head name and a colon, so head "H1" gives
    /// "H1:" and the head node itself is "H1:H1". Throws if current is null.
    /// </summary>
    public string HeadPrefix()
    {
        return current.head + ':';
    }
    #endregion

    #region Unity
    /// <summary>
    /// Clears cached state so Start and SetConfiguration begin from nothing, then resolves the root
    /// objects that later lookups depend on.
    /// </summary>
    void Awake()
    {
        _currentModel = null;
        _currentHead = null;
        _bodyTexture = null;
        materialDict = null;
        started = false;
        current = null;
        FindRootObjects();
    }

    void Start()
    {
        started = true;
        if (blitMaterial == null)
        {
            // Falls back to a material built from this shader for tattoo blending; if the shader
            // is absent, blitMaterial stays null and tattoos are skipped.
            Shader shader = Shader.Find("MultiplyTexture");
            if (shader != null)
            {
                blitMaterial = new Material(shader);
            }
        }

        // Must run before any configuration is applied, since the slot index properties read this
        // table.
        InitMaterialDict();
        if(disableChildOnStart)
        {
            // Hides every head and body variant so only the ones chosen by the configuration
            // become visible.
            DisableAllChildren(headRoot);
            DisableAllChildren(modelGroup);
        }

        if (normalizeNames)
        {
            // headRoot and modelGroup were already cached in Awake, before names are stripped.
            NormalizeNames(root.transform);
        }

        // Applies a configuration that SetConfiguration stored before Start ran.
        if (current != null)
        {
            ChangeModel();
            ChangeModelTextures();
            ChangeHead();
        }
    }

    void FindRootObjects()
    {
        if (root == null)
        {
            // Without an explicit root, the rig is expected on this object.
            root = this.gameObject;
        }

        if (headRoot == null)
        {
            string headLocation = string.Format("Hips/Spine/Spine1/Spine2/Neck/Head");
            // The path is relative to root; FindChild returns null when any segment is missing.
            headRoot = root.transform.FindChild(headLocation);
        }

        if (modelGroup == null)
        {
            modelGroup= root.transform.FindChild("mixamo:mixamo");
        }
    }

    void NormalizeNames(Transform node)
    {
        // Example: "mixamo:Hips" becomes "Hips"; names without a colon are left as they are, and
        // only the first colon counts, so "a:b:c" becomes "b:c".
        int index = node.name.IndexOf(':');
        if(index >= 0)
        {
            node.name = node.name.Remove(0, index + 1);
        }

        foreach (Transform child in node.transform)
        {
            NormalizeNames(child);
        }
    }
    void OnDestroy()
    {
        // Destroys blitMaterial whether it was assigned in the Inspector or created in Start.
        NGUITools.Destroy(blitMaterial);
        if (_bodyTexture != null)
        {
            NGUITools.Destroy(_bodyTexture);
        }
    }

    void InitMaterialDict()
    {
        // Built once; later calls keep the existing table.
        if(materialDict != null)
            return;
        materialDict = new Dictionary<string, MaterialIndexes>();
        foreach (Transform child in modelGroup.transform)
        {
            // sharedMaterials is read so that scanning slot names does not create per-renderer
            // material copies.
            Material[] materials = child.GetComponent<Renderer>().sharedMaterials;
            MaterialIndexes indexes = new MaterialIndexes();
            // Each slot is classed by name prefix. Any slot that matches none of the three
            // clothing prefixes becomes the main slot, and when several slots match the same class
            // the last one wins. Example: slots RT_Pants, Body, Guanto give pants 0, main 1 and
            // gloves 2, while boots keeps its default of 1.
            for (int i = 0; i < materials.Length; ++i)
            {
                Material material = materials[i];
                if (material.name.StartsWith("RT_Pants"))
                {
                    indexes.pantsMaterialIndex = i;
                }
                else if (material.name.StartsWith("RT_Stiv"))
                {
                    indexes.bootsMaterialIndex = i;
                }
                else if (material.name.StartsWith("Guanto"))
                {
                    indexes.glovesMaterialIndex = i;
                }
                else
                {
                    indexes.mainMaterialIndex = i;
                }
            }
            // Dictionary.Add throws on a duplicate child name.
            materialDict.Add(child.name, indexes);
        }
    }

    void DisableAllChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Each index property requires an active model whose name was added by InitMaterialDict;
    /// otherwise the lookup throws.
    /// </summary>
    public int mainMaterialIndex
    {
        get
        {
            return materialDict[_currentModel.name].mainMaterialIndex;
        }
    }

    public int glovesMaterialIndex
    {
        get
        {
            return materialDict[_currentModel.name].glovesMaterialIndex;
        }
    }

    public int pantsMaterialIndex
    {
        get
        {
            return materialDict[_currentModel.name].pantsMaterialIndex;
        }
    }

    public int bootsMaterialIndex
    {
        get
        {
            return materialDict[_currentModel.name].bootsMaterialIndex;
        }
    }

    public Transform headNode
    {
        get { return headRoot; }
    }
    #endregion

    public Transform GetHead()
    {
        if(headRoot != null && current != null && current.head != null)
        {
            string prefix = this.HeadPrefix();
            string headModel = prefix + current.head;
            Transform node = headRoot.transform.FindChild(headModel);
            // Returns the last child of the current head node; throws if the head node is not
            // found or has no children.
            Transform child = node.GetChild(node.childCount - 1);
            return child;
        }

        return null;
    }

    #region Public-Changers

    public void ChangeModelType(string modelType)
    {
        // Only a different model type triggers reloading; the body mesh changes first so textures
        // land on the new mesh's materials.
        if (current.model != modelType)
        {
            current.model = modelType;
            ChangeModel();
            ChangeModelTextures();
        }
    }

    public void ChangeMassType(string bodyness, string bodytype)
    {
        // Only bodyness is compared; bodytype is updated with it because the mesh name uses
        // bodytype while texture names use bodyness.
        if (current.bodyness != bodyness)
        {
            current.bodyness = bodyness;
            current.bodytype = bodytype;
            ChangeModel();
            ChangeModelTextures();
        }
    }

    public void ChangeRaceType(string race)
    {
        // Race only affects textures, so the mesh is kept.
        if (current.race != race)
        {
            current.race = race;
            ChangeModelTextures();
        }
    }

    public void OnChangeHead(string headName)
    {
        // Disabled components ignore OnChange calls.
        if(!enabled)
            return;
        if(headName == null)
            return;
        current.head = headName;
        ChangeHead();
    }

    public void OnChangeBeard(string beardName)
    {
        if (!enabled)
            return;
        // Hides the previous beard mesh and shows the new one before recording the name, since the
        // old name is needed for the lookup.
        ToggleHeadChild(current.beard, beardName);
        current.beard = beardName;
    }

    public void OnChangeHairs(string hairsName)
    {
        if(!enabled)
            return;
        ToggleHeadChild(current.hairs, hairsName);
        current.hairs = hairsName;
        // The newly shown hair mesh gets the stored hair color.
        ApplyHairsColor(HeadPrefix());
    }

    public void OnChangeEyeBrowns(string eyeBrownName)
    {
        if (!enabled)
            return;
        ToggleHeadChild(current.eyesbrown, eyeBrownName);
        current.eyesbrown = eyeBrownName;
    }

    public void OnChangeEyes(string eyes)
    {
        if (!enabled)
            return;
        if (eyes == null)
            return;
        current.eyes = eyes;
        // The eye texture goes on every eye mesh listed in the configuration.
        ChangeEyesTextures(HeadPrefix());
    }

    public void OnChangeBoots(string boots)
    {
        if (!enabled)
            return;
        if (boots == null)
            return;
        current.visual.boots = boots;
        // The index comes from the active model's slot table, so a model must be shown.
        ChangeMaterial(bootsMaterialIndex, boots);
    }

    public void OnChangePants(string pants)
    {
        if (!enabled)
            return;
        if (pants == null)
            return;
        current.visual.pants = pants;
        ChangeMaterial(pantsMaterialIndex, pants);
    }

    public void OnChangeTattoo(string tattoo, ShopItemClass type)
    {
        if (!enabled)
            return;
        // Each slot compares against the incoming name, and "None" is stored as null to clear the
        // slot; other item classes change nothing.
        bool changed = false;
        switch (type)
        {
            case ShopItemClass.VisualTattooArm:
                if (current.visual.tattooArm != tattoo)
                {
                    changed = true;
                    current.visual.tattooArm = tattoo != "None" ? tattoo : null;
                }
                break;
            case ShopItemClass.VisualTattooBack:
                if (current.visual.tattooBack != tattoo)
                {
                    changed = true;
                    current.visual.tattooBack = tattoo != "None" ? tattoo : null;
                }
                break;
            case ShopItemClass.VisualTattooChest:
                if (current.visual.tattooChest != tattoo)
                {
                    changed = true;
                    current.visual.tattooChest = tattoo != "None" ? tattoo : null;
                }
                break;
        }
        if(changed)
        {
            // Tattoos live in the composite body texture rather than in separate materials, so the
            // whole composite is rebuilt.
            MakeCompositeTexture();
        }
    }

    public void OnChangeGloves(string gloves)
    {
        if (!enabled)
            return;
        if (gloves == null)
            return;
        current.visual.gloves = gloves;
        ChangeMaterial(glovesMaterialIndex, gloves);
    }

    private void ChangeMaterial(int material, string selection)
    {
        // A null selection leaves the slot's current texture.
        if (_currentModel != null && selection != null)
        {
            ShopCatalog catalog = Singleton<GameDatabase>.Instance.ShopDB;
            // The materials property returns this renderer's own material instances, so edits
            // affect only this character.
            Material[] materials = _currentModel.GetComponent<SkinnedMeshRenderer>().materials;
            // The selection is an item name; the catalog maps it to a texture name, which the
            // texture database loads.
            Texture2D texture = SingletonMonobehavior<BoxerTextureDB>.Instance.LoadTexture(catalog.GetVisualTexture(selection));
            materials[material].mainTexture = texture;
        }
    }

    public void SetHairColor(Color diffuse, Color specular)
    {
        // Stores both colors, then recolors the shown hair, beard and eyebrows.
        current.hairSpecular = specular;
        current.hairColor = diffuse;
        ApplyHairsColor(HeadPrefix());
    }

    public void SetScale(Vector3 scale)
    {
        // Only stored here; the transform is rescaled by SetConfiguration.
        current.scale = scale;
    }
    #endregion

    public void BuildCustomization(string category, string customizationCode, bool applyTattoo)
    {
        if(customizationCode == null || customizationCode.Length == 0)
        {
            // Null or empty input falls back to a fixed default code.
            customizationCode = "00000000-00000000-32-303030-000000-FFFFFF";
        }
        CustomConfigurationCode code;
        BoxerConfig config = BoxerConfig.Instance;
        code.code = customizationCode;
        // An invalid code leaves the current configuration unchanged.
        if(!code.Verify(config))
            return;
        CharacterCustomConfiguration custom = new CharacterCustomConfiguration();
        // Each decoded index selects an entry from the configuration tables. Head, hairs, beard
        // and eyebrows come from the race's own lists, and the rest from global lists. The same
        // bodyness index picks both the bodyness and its bodytype binding.
        RaceConfiguration race = config.config.races[code.GetRaceIndex()];
        custom.head = race.heads[code.GetHeadIndex()];
        custom.hairs = race.hairs[code.GetHairsIndex()];
        custom.beard = race.beardsModels[code.GetBeardIndex()];
        custom.eyesbrown = race.eyesbrown[code.GetHairBrownsIndex()];
        custom.race = race.name;
        custom.model = config.config.models[code.GetModelIndex()];
        custom.bodyness = config.config.bodyness[code.GetBodynessIndex()];
        custom.bodytype = config.config.bodynessBinding[code.GetBodynessIndex()];
        custom.eyes = config.config.eyesTextures[code.GetEyesIndex()];
        custom.hairColor = code.GetHairDiffuse();
        custom.scale = code.GetScale();
        if (category != null)
        {
            // Without a category, every clothing and tattoo slot is cleared.
            custom.visual = code.DecodeVisualConfiguration(category);
        }
        else
        {
            custom.visual.boots = null;
            custom.visual.gloves = null;
            custom.visual.pants = null;
            custom.visual.tattooArm = null;
            custom.visual.tattooChest = null;
            custom.visual.tattooBack = null;
        }
        // Tattoos can be dropped even when the code carries them.
        if (!applyTattoo)
        {
            custom.visual.tattooArm = null;
            custom.visual.tattooBack = null;
            custom.visual.tattooChest = null;
        }
        SetConfiguration(custom);
    }

    public void SetConfiguration(CharacterCustomConfiguration settings)
    {
        // Hides the old head and body first, so a configuration set before Start leaves nothing
        // stale visible.
        if (_currentHead != null)
            _currentHead.SetActive(false);
        if (_currentModel != null)
            _currentModel.SetActive(false);
        current = settings;
        if (started)
        {
            ChangeModel();
            ChangeModelTextures();
            ChangeHead();
        }
        // Scale is applied immediately, even before Start.
        if (current.scale != transform.localScale)
        {
            transform.localScale = current.scale;
        }

    }

    private void ChangeModel()
    {
        // If no child has the built name, _currentModel still refers to the previous, now hidden,
        // model.
        if(_currentModel != null)
            _currentModel.SetActive(false);
        string modelName = BuildBodyModelName(current.model, current.bodytype);
        Transform child = modelGroup.transform.FindChild(modelName);
        if (child != null)
        {
            _currentModel = child.gameObject;
            _currentModel.SetActive(true);
        }
    }

    private void ChangeModelTextures()
    {
        if (_currentModel != null && SingletonMonobehavior<BoxerTextureDB>.Instance != null)
        {
            string textureName = BuildBodyTextureName(current.model, current.bodyness, current.race);
            string normalmapName = BuildBodyNormalmapName(current.model, current.bodyness);

            // The main texture and normal map are set first and the clothing slots follow.
            // MakeCompositeTexture runs last and may replace the main texture with the tattooed
            // composite.
            Material material = _currentModel.GetComponent<SkinnedMeshRenderer>().materials[mainMaterialIndex];
            Texture2D texture = SingletonMonobehavior<BoxerTextureDB>.Instance.LoadTexture(textureName);
            Texture2D normalmap = SingletonMonobehavior<BoxerTextureDB>.Instance.LoadTexture(normalmapName);

            material.SetTexture("_MainTex", texture);
            material.SetTexture("_BumpMap", normalmap);
            ChangeMaterial(bootsMaterialIndex, current.visual.boots);
            ChangeMaterial(pantsMaterialIndex, current.visual.pants);
            ChangeMaterial(glovesMaterialIndex, current.visual.gloves);

            MakeCompositeTexture();
        }
    }

    private void ToggleHeadChild(string oldChild, string newChild)
    {
        // Head children are looked up with the head prefix, as in ActivateHeadChild.
        if (_currentHead)
        {
            // Missing names are skipped, so a null old or new name only hides or shows one side.
            Transform old = _currentHead.transform.FindChild(HeadPrefix() + oldChild);
            if (old != null)
            {
                old.gameObject.SetActive(false);
            }
            Transform t = _currentHead.transform.FindChild(HeadPrefix() + newChild);
            if (t != null)
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows one named part of the active head; missing parts are ignored.
    /// </summary>
    private void ActivateHeadChild(string headPrefix, string newChild)
    {
        if (_currentHead)
        {
            Transform t = _currentHead.transform.FindChild(headPrefix + newChild);
            if (t != null)
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    private void ChangeEyesTextures(string headPrefix)
    {
        if (SingletonMonobehavior<BoxerTextureDB>.Instance != null)
        {
            Texture2D eyesTexture = SingletonMonobehavior<BoxerTextureDB>.Instance.LoadTexture(current.eyes);
            BoxerConfig config = BoxerConfig.Instance;
            // Every eye name in the global list is shown and given the same texture; names absent
            // on this head are skipped.
            foreach (string eyes in config.config.eyes)
            {
                Transform eye = _currentHead.transform.FindChild(headPrefix + eyes);
                if (eye != null)
                {
                    eye.gameObject.SetActive(true);
                    eye.GetComponent<MeshRenderer>().material.mainTexture = eyesTexture;
                }
            }
        }
    }

    private void ApplyHairsColor(string headPrefix)
    {
        // Hair, beard and eyebrows share one color; each is looked up under the head prefix and
        // skipped when missing.
        Transform hair = _currentHead.transform.FindChild(headPrefix + current.hairs);
        if (hair != null)
        {
            hair.GetComponent<Renderer>().material.color = current.hairColor;
        }

        Transform beard = _currentHead.transform.FindChild(headPrefix + current.beard);
        if (beard != null)
        {
            beard.GetComponent<Renderer>().material.color = current.hairColor;
        }

        Transform eyesBrown = _currentHead.transform.FindChild(headPrefix + current.eyesbrown);
        if (eyesBrown != null)
        {
            eyesBrown.GetComponent<Renderer>().material.color = current.hairColor;
        }
    }

    private void ChangeHead()
    {
        if (_currentHead != null)
            _currentHead.SetActive(false);
        string prefix = this.HeadPrefix();
        string headModel = prefix + current.head;
        // Head variants are children of the head bone named prefix plus head, for example "H1:H1".
        Transform child = headRoot.transform.FindChild(headModel);
        if (child != null)
        {
            _currentHead = child.gameObject;
            _currentHead.SetActive(true);

            ApplyHeadCustomizations(prefix);
        }
    }

    private void ApplyHeadCustomizations(string headModelPrefix)
    {
        // Starts from all parts hidden, then shows the base mesh "Testa_" plus the head name and
        // the chosen beard, hairs and eyebrows, so parts of an earlier selection do not stay
        // visible.
        DisableAllChildren(_currentHead.transform);
        ActivateHeadChild(headModelPrefix, "Testa_" + current.head);
        ActivateHeadChild(headModelPrefix, current.beard);
        ActivateHeadChild(headModelPrefix, current.hairs);
        ActivateHeadChild(headModelPrefix, current.eyesbrown);
        ChangeEyesTextures(headModelPrefix);
        ApplyHairsColor(headModelPrefix);
    }

    private void MakeCompositeTexture()
    {
        string textureName = BuildBodyTextureName(current.model, current.bodyness, current.race);
        // The plain body texture is reloaded each time, so tattoos are blended onto the base
        // rather than onto a previous composite.
        Texture2D texture = SingletonMonobehavior<BoxerTextureDB>.Instance.LoadTexture(textureName);
        SkinnedMeshRenderer renderer = _currentModel.GetComponent<SkinnedMeshRenderer>();
        Material material = renderer.materials[mainMaterialIndex];
        if (texture != null)
        {
            if (_bodyTexture == null)
            {
                // Sized from the first base texture and reused afterwards; mipmaps are enabled for
                // the Apply(true) call below.
                _bodyTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, true);
            }
            if (current.HasTattoo && blitMaterial != null)
            {
                ShopCatalog catalog = Singleton<GameDatabase>.Instance.ShopDB;
                // Temporary render target the same size as the base texture, returned to the pool
                // after the read.
                RenderTexture rt = RenderTexture.GetTemporary(texture.width, texture.height, 16, RenderTextureFormat.ARGB32);
                TattooDatabase tattooDB = GameManager.Instance.TattooDB;
                // Each slot's item name maps through the catalog to an ID, which is used for both
                // the placement data and the decal texture. Decals 1, 2 and 3 carry arm, back and
                // chest.
                string armTattoo = catalog.GetVisualTexture(current.visual.tattooArm);
                string chestTattoo = catalog.GetVisualTexture(current.visual.tattooChest);
                string backTattoo = catalog.GetVisualTexture(current.visual.tattooBack);
                TattooDatabase.TattooData armTattooData = tattooDB.GetByID(armTattoo);
                TattooDatabase.TattooData backTattooData = tattooDB.GetByID(backTattoo);
                TattooDatabase.TattooData chestTattooData = tattooDB.GetByID(chestTattoo);
                Texture2D arm = tattooDB.GetTattoo(armTattoo);
                Texture2D back = tattooDB.GetTattoo(backTattoo);
                Texture2D chest = tattooDB.GetTattoo(chestTattoo);

                blitMaterial.SetTexture("_Decal1Tex", arm);
                blitMaterial.SetTextureScale("_Decal1Tex", armTattooData.scale);
                blitMaterial.SetTextureOffset("_Decal1Tex", armTattooData.offset);

                blitMaterial.SetTexture("_Decal2Tex", back);
                blitMaterial.SetTextureScale("_Decal2Tex", backTattooData.scale);
                blitMaterial.SetTextureOffset("_Decal2Tex", backTattooData.offset);

                blitMaterial.SetTexture("_Decal3Tex", chest);
                blitMaterial.SetTextureScale("_Decal3Tex", chestTattooData.scale);
                blitMaterial.SetTextureOffset("_Decal3Tex", chestTattooData.offset);

                // Blit renders the base through the decal shader into rt and leaves rt as the
                // active render texture. ReadPixels then copies it into the CPU texture, and
                // Apply(true) uploads it and rebuilds mipmaps.
                Graphics.Blit(texture, rt, blitMaterial);
                _bodyTexture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
                _bodyTexture.Apply(true);
                material.mainTexture = _bodyTexture;

                RenderTexture.ReleaseTemporary(rt);
                rt = null;
            }
            else if (blitMaterial != null)
            {
                // Without tattoos, or without a blend material, the plain base texture is shown.
                material.mainTexture = texture;
            }
            else
            {
                material.mainTexture = texture;
            }
        }
    }
}
