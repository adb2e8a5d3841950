#if UNITY_IPHONE && !UNITY_EDITOR
using UnityEngine;

public class SocialSystemIOS : SocialSystem
{
	
	public SocialSystemIOS()
	{
	}
		
}
#endif
