using System.Data;
using System.Windows;
using ZalneVia.DB;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// FindBox 에 연결되는 테이블별 찾기 정보 (찾기 창, 찾기 조건, 선택 결과, 코드로 이름 구하기)
    /// </summary>
    public interface IFindBox
    {
        Window GetFindWindow(object _parms);
        FindWindowParamsBase GetFindParams();
        void SetFindedData(out string _code, out string _name, DataRow _dtRow);
        string GetNameByCode(string _code, Database _db);
    }

    /// <summary>
    /// 찾기 창: 닫힌 뒤 선택 결과를 돌려준다.
    /// </summary>
    public interface IFindWindow
    {
        DataRow GetResultRow();
        DataTable GetResultTable();
        string GetResultCallType();
    }

    /// <summary>
    /// 환경설정 창(OptionsWindow)의 각 설정 패널
    /// </summary>
    public interface IPreferences
    {
        void LoadSettings();
        bool IsValid();
        bool IsChanged();
        void Save();
    }

    /// <summary>
    /// 찾기 결과 테이블이 만들어진 뒤 화면에서만 쓰는 열을 추가한다.
    /// </summary>
    public delegate void AddLocalColumnsHandler(DataTable _dtTable);
}
