using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace lorlano
{
    //DetailWindow 팝업화면의 부분클래스 이다.
    public partial class DetailWindow : Window   // DeailWindows 부분 클래스(Partical Class) 
    {
        //DetailWindow MainWindow로부터 입력받는 변수
        public string sDate { get; set; }
        public string typeCode { get; set; }
        public string typeName { get; set; }
        public string msgType { get; set; }
        
        public string id { get; set; }
        public string pw { get; set; }
        public string bigo { get; set; }
        //조회데이터.
        private System.Data.DataTable m_resultDt = new DataTable();

        //invoke에 이벤트걸기
        public delegate void DetailWindow_EventHandler(System.Data.DataTable returnDt);
        public event DetailWindow_EventHandler dtSendEvent;

        //웹DB에 데이터 가져오기 위해서
        WebRequestProc webRequestProc = new WebRequestProc();

        //생성자
        public DetailWindow()
        {
            InitializeComponent();//InitializeComponent() 파일의 생성.
        }//end of publict DetailWindow()

        //최초 로딩시 조회
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The query uses the public properties as they are at load time, so they must be set
            // before the window is shown.
            searchDetailList();
        }//end of Window_Loaded


        //닫기버튼
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }//end of btnClose_Click

        //번호 가져오기 버튼
        private void btnGetNo_Click(object sender, RoutedEventArgs e)
        {            
            // The table passed on is the one bound to the grid, with the cnt and msg_type columns
            // already added.
            dtSendEvent(m_resultDt);
            
            Close();
        }//end of btnGetNo_Click
               

        //상세 목록 조회
        private void searchDetailList()
        {
            // The grid is cleared before the request, so a failed query leaves it empty instead of
            // showing the previous rows.
            dtgList.ItemsSource = null;
            
            string url_target = "rpt_sent3.php";       //접속하는 url

            string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");   //현재시간     

            // The sign is built from the same ctime that is sent as a parameter, so both must use
            // this one timestamp.
            string sign = webRequestProc.getUserSign(pw, ctime);   //사용자 sign코드 추출하기            

            //_params 에 변수에 쏴줄parameter값을 입력한다.
            string _params = string.Format("&uid={0}&usign={1}&ctime={2}&date_to={3}&ty_code={4}&msg_type={5}", id, sign, ctime, sDate, typeCode, msgType);

            m_resultDt = webRequestProc.GetWebPostResultDt(url_target, _params, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8);


            if (m_resultDt == null)
            {
                ZalneVia.MsgBox.ShowError("조회 실패!", "MJ SMS");
                return;
            }//end of if m_resultDt                                                   


            // The row number and display type columns are added only after a successful fetch, so
            // a null result never reaches this point. Numbering starts at 1.
            m_resultDt.Columns.Add("cnt");

            m_resultDt.Columns.Add("msg_type");
            for (int i = 0; i < m_resultDt.Rows.Count; i++)
            {
                m_resultDt.Rows[i]["cnt"] = i + 1;
                // Only "M" shows as MMS; every other value, null included, shows as SMS.
                m_resultDt.Rows[i]["msg_type"] = msgType == "M" ? "MMS" : "SMS";

                // WRT_DTTM comes from the server as a 14-digit yyyyMMddHHmmss string and is parsed
                // with the invariant culture, so the result does not depend on the PC's regional
                // settings. A value in any other shape throws FormatException here.
                m_resultDt.Rows[i]["WRT_DTTM"] = DateTime.ParseExact(m_resultDt.Rows[i]["WRT_DTTM"].ToString(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            }


            lblInfo.Content = typeName + " : " + bigo;
            this.dtgList.ItemsSource = m_resultDt;
        }//end of searchDetailList()
    }//end of public partial class DetailWindow :Window   // DeailWindows 부분 클래스(Partical Class) 
}//end of namespace lorlano
