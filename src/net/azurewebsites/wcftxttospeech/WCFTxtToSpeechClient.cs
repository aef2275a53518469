using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TextVoiceG.net.azurewebsites.wcftxttospeech
{
    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void DoWorkCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
