namespace ZalneVia
{
    /// <summary>
    /// 설정값(키/값) 저장소 인터페이스.
    /// 화면별 설정(DB 사용자설정, 그리드 레이아웃, 옵션, 파일 설정)이 모두 이 형태로 읽고 쓴다.
    /// </summary>
    public interface IConfigManager
    {
        /// <summary>
        /// 설정 묶음의 ID (화면명 등). 그리드 설정, 찾기 설정의 키를 만들 때 쓴다.
        /// </summary>
        string GetID();

        /// <summary>
        /// 설정값을 읽는다. 저장된 값이 없으면 기본값을 돌려준다.
        /// </summary>
        string GetValue(string _key, string _defaultValue = "");

        /// <summary>
        /// 설정값을 T 형으로 바꾸어 읽는다. 저장된 값이 없으면 기본값을 바꾸어 돌려준다.
        /// </summary>
        T GetValue<T>(string _key, string _defaultValue = "")
        {
            return (T)System.Convert.ChangeType(GetValue(_key, _defaultValue), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 설정값을 저장한다.
        /// </summary>
        bool SetValue(string _key, string _value);

        /// <summary>
        /// 마지막 GetValue 가 기본값을 돌려주었는가?
        /// </summary>
        bool IsLastValueDefault();

        /// <summary>
        /// 설정키를 삭제한다.
        /// </summary>
        void DeleteKey(string _key);
    }
}
