using UnityEngine;

/// <summary>
/// Pass a hat and skin 
/// Replace all existing materials on the player
/// </summary>

public class CustomisePlayer : MonoBehaviour 
{

	int skinIndex = -1;
	int helmetIndex = -1;
	Material skin;

	public bool applyHelmet = true;
	Mesh helmet;
	Material helmetMat;
	public static bool delaySetup;

	void Awake( )
	{	
	
	}

	/// <summary>
	/// Nothing is applied while the static delaySetup flag is set; indices of -1 mean not yet read
	/// from GameData.
	/// </summary>
	void OnEnable()
	{
		if (delaySetup)
		{
			return;
		}
		if (skinIndex == -1)
		{ 
			skinIndex = GameData.GetCurrentSkin();
		}
		if (helmetIndex == -1 && applyHelmet)
		{
			helmetIndex = GameData.GetCurrentHelmet();
		}

		if (skinIndex >= 0 && skin == null)
		{
			ApplySkin();
		}
		if (applyHelmet && helmet == null)
		{
			ApplyHelmet();
		}
	}

	/// <summary>
	/// Passing -1 loads nothing and unloads the currently held skin and helmet assets.
	/// </summary>
	void OnDestroy()
	{
		SetSkin(-1);
		SetHelmet(-1);
	}

	void ApplySkin()
	{
		// load skin from resources
		Material _skin = skinIndex < 0 ? null : Resources.Load<Material>(LevelData.GetResourcePath_SkinMat(skinIndex));

		MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>(true);
		// With no skin applied yet, the first renderer's material is taken as the one to replace,
		// so only renderers sharing it are reskinned.
		Material prevMat = skin != null ? skin : meshes[0].sharedMaterial;
		for (int i = 0; i < meshes.Length; ++i)
		{
			if (meshes[i].sharedMaterial != null && meshes[i].sharedMaterial.Equals(prevMat))
			{
				// Assigning .material gives each renderer its own instance of the loaded skin.
				meshes[i].material = _skin;
			}
		}

		// unload the previous skin
		if (skin != null)
		{ 
			// Unloaded only after the renderers have been switched away from it.
			Resources.UnloadAsset(skin);
		}

		// assign loaded skin
		skin = _skin;		
	}

	public void SetSkin(int index)
	{
		// cancel if loading the same skin
		if (index == skinIndex && skin != null)
		{
			return;
		}
		skinIndex = index;
 		ApplySkin();
	}
	
	void ApplyHelmet()
	{
		// if index is above 0, attempt to load mesh and material
		Mesh _helmet = null;
		Material _helmetMat = null;
		// Index 0 or below leaves the helmet slot empty.
		if (helmetIndex > 0)
		{
			_helmet = Resources.Load<Mesh>(LevelData.GetResourcePath_HelmetMesh(helmetIndex));
			_helmetMat = Resources.Load<Material>(LevelData.GetResourcePath_HelmetMat(helmetIndex));
		}
		// Apply helment to reference object
		Transform _helmetRef = transform.FindChild("PL_Dodo_Neck/PL_Dodo_Head/Helmet_ref");
		_helmetRef.GetComponent<MeshFilter>().mesh = _helmet;
		_helmetRef.GetComponent<MeshRenderer>().material = _helmetMat;

		if (helmet != null)
		{  
			Resources.UnloadAsset(helmet);
		}
		helmet = _helmet;

		if (helmetMat != null)
		{
			Resources.UnloadAsset(helmetMat);
		}
		helmetMat = _helmetMat;
	}

	public void SetHelmet(int index)
	{
		if (index == helmetIndex && helmet != null)
		{
			return;
		}
		helmetIndex = index;

		if (applyHelmet)
		{
			ApplyHelmet();
		}
	}
}
