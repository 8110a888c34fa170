// Stand-in for LinkImageText, a UGUI rich-text script (text with inline images and links): here a plain Text.
public class LinkImageText : UnityEngine.UI.Text { }
