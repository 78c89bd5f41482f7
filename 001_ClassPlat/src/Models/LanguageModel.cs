
/*
 * Holds one language choice as a plain pair of settable strings.
 */
namespace ClassPlat.Models
{
    public class LanguageModel
    {
        public string LanguageValue { get; set; }  //key值

        public string LanguageName { get; set; }   //用于界面显示的值
    }

}
