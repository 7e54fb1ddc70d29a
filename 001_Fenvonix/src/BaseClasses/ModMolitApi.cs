/*
 * Builds JSON requests for a remote vehicle service and posts them over HTTP: one call looks up a
 * vehicle by its number, and another sends a repair record built from a sale row and its part
 * rows. Callers fill tables shaped by GetMolitDatasEmpty and GetMolitProdDatasEmpty, whose column
 * names are the ones SendVhcleImprmnHist reads. GetCmpntsecode turns each part row's pstate into a
 * one-letter code. Both senders return true with the response body in _result on success. When a
 * WebException occurs they return false with the error body or the exception message.
 * CreatedImprmnNo makes the internal repair number, reusing a four-character key kept in the
 * config store.
 */
using ZalneVia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace Fenvonix.BaseClasses
{

    public static class ModMolitApi
    {

        /// <summary>
        /// Sent as progrmname in the request body of both senders.
        /// </summary>
        private const string PROGRM_NAME = "chapos";

        #region 차량조회
        /// <summary>
        /// 차량번호로 차량기본정보 조회
        /// </summary>
        /// <param name="_vhrno"></param>
        /// <param name="_entnum"></param>
        /// <param name="_compname"></param>
        /// <param name="_result"></param>
        /// <returns></returns>
        public static bool SearchVhrno(string _vhrno, string _entnum, string _compname, out string _result)
        {

            // The endpoint is fixed in code; no setting overrides it.
            string url = "http://203.0.113.10/image/CarTrans/SearchVhrno.php";
            _result = string.Empty;
            // The payload carries the caller's values plus PROGRM_NAME and the two values MyPC
            // returns, all gathered once per call before the request is opened.
            string body = JsonConvert.SerializeObject(new SearchVhrnoData
            {
                vhrno = _vhrno,
                entnum = _entnum,
                emplyrname = _compname,
                progrmname = PROGRM_NAME,
                ipaddress = MyPC.GetExternalIPAddress(),
                macaddress = MyPC.GetMacAddress()
            });


            // Only WebException is handled here; any other exception from building, sending or
            // reading reaches the caller.
            try
            {
                // HttpWebRequest 생성
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = 30000; // 30초

                // JSON 데이터 전송
                byte[] data = Encoding.UTF8.GetBytes(body);
                // ContentLength must be the UTF-8 byte count, not body.Length: a Hangul character
                // takes three bytes, so two Hangul characters in _compname add six bytes but only
                // two chars.
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // 응답 처리
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        _result = reader.ReadToEnd();

                    }
                }

                // True means only that a response arrived with a success status; the body is
                // handed back unparsed for the caller to inspect.
                return true;
            }
            catch (WebException webEx)
            {
                // GetResponse throws on an error status but still supplies the response, so its
                // body becomes the result; with no response, as on a timeout or connection
                // failure, only the exception message is available.
                if (webEx.Response != null)
                {
                    using (StreamReader reader = new StreamReader(webEx.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        _result = reader.ReadToEnd();
                    }
                }
                else
                {
                    _result = webEx.Message;
                }
                return false;
            }

        }
        #endregion

        #region 국토부 정비 전송
        /// <summary>
        /// Maps one sale row and its part rows into VhcleImprmnHistData, then posts it the same way
        /// as SearchVhrno. _saleRow needs every column read below, as laid out by
        /// GetMolitDatasEmpty; _prodTable needs pstate and molit_work_id.
        /// </summary>
        public static bool SendVhcleImprmnHist(DataRow _saleRow, DataTable _prodTable, out string _result)
        {
            string url = "http://203.0.113.10/image/CarTrans/VhcleImprmnHist.php";
            _result = string.Empty;
            try
            {
                var data = new VhcleImprmnHistData();
                // Dashes are stripped, so "12-34" is sent as "1234"; telno1 is treated the same
                // way.
                data.entnum = _saleRow["imprmn_entnum"].ToString().Replace("-", "");
                data.innerimprmnno = _saleRow["molit_imprmn_no"].ToString();
                data.vhrno = _saleRow["car_number"].ToString();
                // The three date columns are passed through GMod.ConvertToDateTimeString with the
                // yyyyMMdd format.
                data.wrhousngde = GMod.ConvertToDateTimeString(_saleRow["dealdate"].ToString(), "yyyyMMdd");
                data.imprmncomptde = GMod.ConvertToDateTimeString(_saleRow["completedate"].ToString(), "yyyyMMdd");
                data.dlivyde = GMod.ConvertToDateTimeString(_saleRow["dlivydate"].ToString(), "yyyyMMdd");
                data.biztelno = _saleRow["telno1"].ToString().Replace("-", "");
                data.imprmnrspnbernm = _saleRow["charge_name"].ToString();
                data.trvldstnc = _saleRow["km"].ToString();
                // The TINYINT(1) flags arrive as bool (or its "True"/"False" text in the copied
                // send table), so only a set flag becomes "Y"; anything else, including NULL, is "N".
                data.aditimprmnagreat = _saleRow["add_repair_yn"].ToString() == bool.TrueString ? "Y" : "N";
                data.updcode = _saleRow["molit_upd_code"].ToString();
                data.updreason = _saleRow["molit_upd_reason"].ToString();
                data.emplyrname = _saleRow["comp_name"].ToString();
                data.progrmname = PROGRM_NAME;
                data.ipaddress = MyPC.GetExternalIPAddress();
                data.macaddress = MyPC.GetMacAddress();
                data.acdntat = _saleRow["acdntat"].ToString() == bool.TrueString ? "Y" : "N";
                // Rows with a null molit_work_id are dropped, so the array below has exactly the
                // filtered count and keeps table order; if no row qualifies, worklist is sent as
                // an empty array.
                List<DataRow> prodList = _prodTable.AsEnumerable().Where(row => !row.IsNull("molit_work_id")).ToList();
                data.worklist = new WorkItem[prodList.Count];
                for (int i = 0; i < prodList.Count; i++)
                {
                    var work = new WorkItem();
                    work.cmpntsecode = GetCmpntsecode(prodList[i]); //XABCF
                    work.workid = prodList[i]["molit_work_id"].ToString();
                    data.worklist[i] = work;
                }

                string body = JsonConvert.SerializeObject(data);

                // HttpWebRequest 생성
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = 30000; // 30초

                // JSON 데이터 전송
                byte[] dataBytes = Encoding.UTF8.GetBytes(body);
                request.ContentLength = dataBytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(dataBytes, 0, dataBytes.Length);
                }

                // 응답 처리
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        _result = reader.ReadToEnd();
                        // Returning inside the using blocks still disposes the reader and the
                        // response.
                        return true;

                    }
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Response != null)
                {
                    using (StreamReader reader = new StreamReader(webEx.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        _result = reader.ReadToEnd();
                    }
                }
                else
                {
                    _result = webEx.Message;
                }
                return false;
            }


        }

        /// <summary>
        /// Converts pstate to sbyte, which parses a string value such as "2", and compares it with
        /// the PState enum values; Convert throws if the text is not a number within sbyte range. A
        /// value matching none of the five cases yields an empty string, and that is what gets sent
        /// as cmpntsecode.
        /// </summary>
        private static string GetCmpntsecode(DataRow _row)
        {
            sbyte pState = Convert.ToSByte(_row["pstate"]);
            string cmpntsecode = string.Empty;
            switch (pState)
            {
                case (int)PState.일반:
                    cmpntsecode = "X";
                    break;
                case (int)PState.판금:
                    cmpntsecode = "A";
                    break;
                case (int)PState.교환:
                    cmpntsecode = "B";
                    break;
                case (int)PState.도색:
                    cmpntsecode = "C";
                    break;
                case (int)PState.수리:
                    cmpntsecode = "F";
                    break;
            }

            return cmpntsecode;
        }

        /// <summary>
        /// Template for _saleRow: the column names match the keys SendVhcleImprmnHist reads, and
        /// every column is typed string.
        /// </summary>
        public static DataTable GetMolitDatasEmpty()
        {
            return new DataTable
            {
                Columns =
                {
                    { "imprmn_entnum", typeof(string) },    //정비업체고유번호 
                    { "molit_imprmn_no", typeof(string) },  //내부정비번호 
                    { "car_number", typeof(string) },       //차량번호 
                    { "dealdate", typeof(string) },         //입고일자 
                    { "completedate", typeof(string) },     //정비완료일자 
                    { "dlivydate", typeof(string) },        //인도일 
                    { "telno1", typeof(string) },           //연락처 
                    { "charge_name", typeof(string) },      //정비책임자 
                    { "km", typeof(string) },               //주행거리 
                    { "add_repair_yn", typeof(string) },    //추가정비여부 
                    { "molit_upd_code", typeof(string) },   //사후변경코드 
                    { "molit_upd_reason", typeof(string) }, //사후변경사유 
                    { "comp_name", typeof(string) },        //EMPLYR_NM 
                    { "acdntat", typeof(string) }        //사고여부 
                }
            };
        }

        /// <summary>
        /// Template for _prodTable; pstate is held as text and parsed later by GetCmpntsecode.
        /// </summary>
        public static DataTable GetMolitProdDatasEmpty()
        {
            return new DataTable
            {
                Columns =
                {
                    { "pstate", typeof(string) },  //작업구분코드 
                    { "molit_work_id", typeof(string) }, //작업ID 
                }
            };
        }

        /// <summary>
        /// Builds "MJ", then the stored key, then local time as yyyyMMddHHmmss, then _midx and _seq
        /// with no separators; with _midx 12 and _seq 3 the number ends in "123" after the 14 time
        /// digits. The key is created once, saved under 정비번호_난수, and reused by later calls, so it
        /// stays fixed for that config store.
        /// </summary>
        public static string CreatedImprmnNo(int _midx, int _seq)
        {
            string random = GVar.ConfigDB.GetValue("정비번호_난수", "");
            if (string.IsNullOrEmpty(random))
            {
                random = CreateRandomText();
                GVar.ConfigDB.SetValue("정비번호_난수", random);
            }

            return string.Format("MJ{0}{1}{2}{3}", random, DateTime.Now.ToString("yyyyMMddHHmmss"), _midx, _seq);

        }

        /// <summary>
        /// Draws four characters independently from 62 letters and digits, giving 62^4 = 14,776,336
        /// possible keys.
        /// </summary>
        static string CreateRandomText()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var random = new Random();
            char[] resultChars = new char[4];

            for (int i = 0; i < resultChars.Length; i++)
            {
                resultChars[i] = chars[random.Next(chars.Length)];
            }

            return new string(resultChars);
        }


        #endregion




    }
}
