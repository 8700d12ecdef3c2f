 
/// <summary>
/// Static init and destroy entry points whose bodies are empty, so calls do nothing.
/// </summary>
public class SafariView {

	public static void SafariViewPlugin_Init(string gameObject , string url){
	}

	public static void SafariViewPlugin_Destroy(){
	}

}
