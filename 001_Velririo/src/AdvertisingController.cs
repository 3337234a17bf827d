/*
 * Fills advertising surfaces with textures downloaded from URLs in the game configuration, and can
 * fade one group of them out. Start first paints the field renderers with DefaultTexture. It then
 * starts one download coroutine per group, and each coroutine picks a random URL from its list
 * and, on success, replaces that group's texture. StartFadeAdvertising raises a flag that Update
 * acts on every frame, lowering alpha on the fade group until nothing is left to lower and then
 * hiding those objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdvertisingController : MonoBehaviour 
{
	public MeshRenderer[] FieldAdvertising;
	public UITexture[]    LoadAdvertising;
	public MeshRenderer[] FadeAdvertising;
	public float		  FadeTime;

	private bool m_fade = false;

	/// <summary>
	/// Colour properties checked on each fade material; any that exist have their alpha lowered.
	/// </summary>
	private string[] m_properties = { "_Color", "_TintColor" };
	/// <summary>
	/// Only shared materials with exactly these names receive a texture in SetTexture.
	/// </summary>
	private string[] m_materials = { "advertising_difuse", "advertising_alpha" };


	public Texture DefaultTexture;

	private void Start()
	{
		SetDefaultTexture();
		UpdateAdvertising();
	}

	public void StartFadeAdvertising()
	{
		m_fade = true;
	}


	private void SetDefaultTexture()
	{
		SetTexture(FieldAdvertising, DefaultTexture);
	}

	private void UpdateAdvertising()
	{
		if (LoadAdvertising.Length > 0 && Singleton<GameConfiguration>.Instance.AdvertisingLoadingSlot.Count > 0)
		{
			List<string> loadingUrls = Singleton<GameConfiguration>.Instance.AdvertisingLoadingSlot;
			// The int overload of Random.Range excludes its upper bound, so any index from 0 to
			// Count-1 can be chosen.
			string loadingUrl = loadingUrls[Random.Range(0, loadingUrls.Count)];

			StartCoroutine(DownloadTexture(loadingUrl, LoadAdvertising));
		}

		if (FieldAdvertising.Length > 0 && Singleton<GameConfiguration>.Instance.AdvertisingFieldSlots.Count > 0)
		{
			List<string> fieldUrls = Singleton<GameConfiguration>.Instance.AdvertisingFieldSlots;
			string fieldUrl = fieldUrls[Random.Range(0, fieldUrls.Count)];

			StartCoroutine(DownloadTexture(fieldUrl, FieldAdvertising));
		}

		if (FadeAdvertising.Length > 0 && Singleton<GameConfiguration>.Instance.AdvertisingFieldSlots.Count > 0)
		{
			// The fade group draws from the same URL list as the field group, with its own random
			// pick.
			List<string> fadeUrls = Singleton<GameConfiguration>.Instance.AdvertisingFieldSlots;
			string fadeUrl = fadeUrls[Random.Range(0, fadeUrls.Count)];

			StartCoroutine(DownloadTexture(fadeUrl, FadeAdvertising));
		}
	}

	private IEnumerator DownloadTexture(string p_url, MeshRenderer[] p_slot)
	{
		if (!string.IsNullOrEmpty(p_url) && p_slot != null)
		{
			WWW www = new WWW(p_url);
			yield return www;
			// On failure the slot keeps what it already shows, e.g. DefaultTexture for field
			// renderers; the request is disposed either way.
			if (www.error == null)
			{
				SetTexture(p_slot, www.texture);
			}
			www.Dispose();
		}
	}

	private IEnumerator DownloadTexture(string p_url, UITexture[] p_slot)
	{
		if (!string.IsNullOrEmpty(p_url) && p_slot != null)
		{
			WWW www = new WWW(p_url);
			yield return www;
			if (www.error == null)
			{
				SetTexture(p_slot, www.texture);
			}
			www.Dispose();
		}
	}

	private void SetTexture(UITexture[] p_target, Texture p_texture)
	{
		foreach (UITexture target in p_target)
		{
			target.mainTexture = p_texture;
		}
	}

	private void SetTexture(MeshRenderer[] p_target, Texture p_texture)
	{
		foreach (MeshRenderer target in p_target)
		{
			// Assigning through sharedMaterials changes the material asset itself, so every
			// renderer using it shows the new texture.
			foreach(Material material in target.sharedMaterials)
			{
				foreach(string matName in m_materials)
				{
					if(material.name == matName)
					{
						material.mainTexture = p_texture;
					}
				}
			}
		}
	}

	private bool ReduceAlpha(MeshRenderer[] p_mesh)
	{
		bool faded = false;

		for (int i = 0; i < p_mesh.Length; i++)
		{
			MeshRenderer target = p_mesh[i];

			for(int j=0; j < target.materials.Length; j++)
			{
				Material targetMaterial = target.materials[j];
				foreach(string property in m_properties)
				{
					if(targetMaterial.HasProperty(property))
					{
						Color c = targetMaterial.GetColor(property);
						if(c.a > 0)
						{
							// Alpha drops by deltaTime/FadeTime per frame, so it reaches zero
							// after about FadeTime seconds: with FadeTime 2 and deltaTime 0.02 it
							// loses 0.01 a frame, 100 frames from 1. It can end slightly below
							// zero, which the c.a > 0 test then treats as done.
							c.a -= Time.deltaTime / FadeTime;
							targetMaterial.SetColor(property, c);
							faded = true;
						}
					}
				}
			}
		}

		// Once no property had alpha left to lower, every fade object is deactivated and false
		// tells Update to stop calling this.
		if (faded == false)
		{
			for (int i = 0; i < p_mesh.Length; i++)
			{
				p_mesh[i].gameObject.SetActive(false);
			}
		}

		return faded;
	}

	private void Update()
	{
		if (m_fade && !ReduceAlpha(FadeAdvertising))
		{
			m_fade = false;	
		}
	}
}
