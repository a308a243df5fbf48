// Stand-in for TextMeshPro (TMPro): not TextMeshPro. A text component that keeps its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
