using vallera.tokeniser;
using Xunit;

namespace tests
{
    public class TokeniserTest
    {
        [Fact]
        public void SplitsScriptIntoTokens()
        {
            Tokeniser t = new Tokeniser("int a = 1 + 2; // note\n");
            Assert.True(t.Tokenise());
            string all = "";
            for (int i = 0; i < t.GetNbTokens(); i++)
                all += "[" + t.GetTokenAt(i) + "]";
            Assert.StartsWith("[int][ ][a][=][1][+][2][;]", all);
        }
    }
}
