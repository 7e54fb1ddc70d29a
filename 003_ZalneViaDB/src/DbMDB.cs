namespace ZalneVia.DB
{
    /// <summary>
    /// MS Access(MDB) 파일 데이터베이스.
    /// Database 는 MDB 에서 TRUNCATE 문을 DELETE 로 바꿔 실행하기 위해 이 형식을 확인한다.
    /// 프로그램은 MDB 연결을 열지 않으므로 접속 구현은 없다.
    /// </summary>
    public abstract class DbMDB : Database
    {
    }
}
