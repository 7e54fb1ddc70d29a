/*
 * Feeds the JSON a postal address search page sends to PostCodeHandler2.throwWebToCsharp_data,
 * then checks the zip code and main address the handler exposes. The theory fills the
 * selected-type and language placeholders with R or J and K or E. Each of the four combinations
 * must pick the matching road or jibun address, in Korean or English. The detail address AddrD
 * stays empty, and an empty object leaves zip and address null or empty.
 */
using MjWpfForms.ZipCode;
using Xunit;

namespace Fenvonix.Tests.MjWpfForms
{
    /// <summary>
    /// 우편번호 검색: 주소검색 페이지가 처리기(PostCodeHandler2)에 넘기는 결과(JSON)에서
    /// 호출한 쪽이 받는 우편번호와 주소까지.
    /// </summary>
    public class PostCodeHandlerTests
    {
        // 주소검색 페이지가 선택 완료 시 넘기는 형태의 결과 (userSelectedType/userLanguageType는 자리표시)
        private const string RESULT =
            "{\"zonecode\":\"06236\",\"address\":\"서울 강남구 테헤란로 152\",\"addressEnglish\":\"152, Teheran-ro, Gangnam-gu, Seoul, Korea\"," +
            "\"addressType\":\"R\",\"userSelectedType\":\"{SEL}\",\"userLanguageType\":\"{LANG}\"," +
            "\"roadAddress\":\"서울 강남구 테헤란로 152\",\"roadAddressEnglish\":\"152, Teheran-ro, Gangnam-gu, Seoul, Korea\"," +
            "\"jibunAddress\":\"서울 강남구 역삼동 737\",\"jibunAddressEnglish\":\"737, Yeoksam-dong, Gangnam-gu, Seoul, Korea\"," +
            "\"buildingName\":\"강남파이낸스센터\",\"apartment\":\"N\",\"sido\":\"서울\",\"sigungu\":\"강남구\",\"bname\":\"역삼동\"}";

        /// <summary>
        /// In the sample, R picks roadAddress or roadAddressEnglish, and J picks jibunAddress or
        /// jibunAddressEnglish; K and E choose the Korean or English form.
        /// </summary>
        [Theory]
        [InlineData("R", "K", "서울 강남구 테헤란로 152")]
        [InlineData("R", "E", "152, Teheran-ro, Gangnam-gu, Seoul, Korea")]
        [InlineData("J", "K", "서울 강남구 역삼동 737")]
        [InlineData("J", "E", "737, Yeoksam-dong, Gangnam-gu, Seoul, Korea")]
        public void SelectedAddress_ReachesCaller(string selectedType, string languageType, string expectedAddr)
        {
            PostCodeHandler2 handler = new PostCodeHandler2();

            // Only the two placeholders change between cases; the zip code and every address field
            // stay the same.
            handler.throwWebToCsharp_data(RESULT.Replace("{SEL}", selectedType).Replace("{LANG}", languageType));

            // A parsed result with a zone code marks the search as done.
            Assert.True(handler.IsPostCodeSearchOk);
            Assert.Equal("06236", handler.ZipCodeValue);
            Assert.Equal(expectedAddr, handler.AddrM);
            Assert.Equal(string.Empty, handler.AddrD);
        }

        [Fact]
        public void EmptyResult_GivesNoZipCodeOrAddress()
        {
            PostCodeHandler2 handler = new PostCodeHandler2();

            // 값이 하나도 없는 결과: PostCodeData의 필드는 모두 null이다.
            handler.throwWebToCsharp_data("{}");

            // IsNullOrEmpty is used because the handler passes through the null fields, while
            // AddrD is still an empty string.
            Assert.True(string.IsNullOrEmpty(handler.ZipCodeValue));
            Assert.True(string.IsNullOrEmpty(handler.AddrM));
            Assert.Equal(string.Empty, handler.AddrD);
        }
    }
}
