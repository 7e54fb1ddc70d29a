using lorlano;
using MjWpfForms.PhpBridge;
using Xunit;

namespace Fenvonix.Tests.MjWpfForms
{
    /// <summary>
    /// 통합포인트 서버 요청의 서명(PhpBridgeDialog.PostSigned 가 보내는 usign): 같은 계정의 서명은
    /// 환경설정 SMS, lorlano(WebRequestProc.getUserSign)와 같다.
    /// </summary>
    public class PhpBridgeTests
    {
        [Fact]
        public void GetUserSign_IsTheSmsAccountSign()
        {
            // sha1("20260101120000" + sha1("pass1234")), as lorlano signs
            Assert.Equal("699590dce7c0ce5ba98c6a28ff2a77a0d1646cde", PhpBridgeDialog.GetUserSign("pass1234", "20260101120000"));
            Assert.Equal(new WebRequestProc().getUserSign("pass1234", "20260101120001"), PhpBridgeDialog.GetUserSign("pass1234", "20260101120001"));
        }
    }
}
