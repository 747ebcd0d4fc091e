/*
 * Posts payroll integration data into Netsis accounting through the NetOpenX COM library. The
 * constructor logs in to a company and reads one flag from the PARAM table into ErpParams. The
 * kernel and company handle it opens there are shared by every later call. MakeIntegration saves
 * one voucher with its debit lines first and its credit lines after them. It then reads the
 * voucher's GUID back, and that GUID becomes the voucher number. isVoucherNoExist finds earlier
 * vouchers from a list of GUIDs. Dispose releases the shared handles, and no other call may follow
 * it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetOpenX50;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;

namespace PayrollApp.Core
{
    /// <summary>
    /// Shape of the ErpInfo JSON. dbType is cast straight to TVTTipi when the company is opened.
    /// </summary>
    internal class NetsisLoginIfo
    {
        public string TrustedKey { get; set; }
        public int dbType { get; set; }
        public string dbname { get; set; }
        public string dbusername { get; set; }
        public string dbuserpwd { get; set; }
        public string ErpUsername { get; set; }
        public string ErpUserPass { get; set; }
        public int ErpBranch { get; set; }
        public string SSOToken { get; set; }
    }

    public class IntegratorForNetsis : IErpIntegrator, IDisposable
    {
        public Dictionary<string, object> ErpParams { get; set; }

        /// <summary>
        /// Created in the constructor, used by every method, and released in Dispose.
        /// </summary>
        Kernel kernel;
        /// <summary>
        /// Company handle opened once at construction. Every record set and voucher is created
        /// against it.
        /// </summary>
        Sirket sirket;
        public object ErpInfo { get; set; }
        /// <summary>
        /// Written to ACIK1 of each saved voucher and used as the MASACIK1 filter in both queries.
        /// Vouchers saved with another text are not found.
        /// </summary>
        string FisAcik1 = "PayRoll";
        public IntegratorForNetsis(object ErpInfo)
        {
            this.ErpInfo = ErpInfo;
            // Creates the kernel directly: activation by class id needs a registered COM library,
            // which Mono does not have.
            kernel = new Kernel();
            // ErpInfo must be a JObject. Otherwise the cast yields null and ToString throws.
            // Deserialized without JsonSerializer<T>, so a value of the wrong type throws its own
            // error here rather than a null Logininfo failing later.
            var Logininfo = JsonConvert.DeserializeObject<NetsisLoginIfo>((ErpInfo as JObject).ToString(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // Must run before FillErpParams, which queries through sirket.
            sirket = CreateNewSirket(Logininfo);
            // ErpParams has to exist before FillErpParams adds to it.
            ErpParams = new Dictionary<string, object>();
            FillErpParams();
        }

        /// <summary>
        /// Errors are caught and returned as IsSuccess false, with the message in ExceptionMsg and
        /// under "Exception" in Data. Data always carries RequestID.
        /// </summary>
        public IErpIntegratorResult MakeIntegration(ResponseIntegrationData aResponseIntegrationData)
        {
            FisAna Fisana = null;
            FisAnaDetay fisanadetay = null;
            FisAnaDetayEk fisanadetayek = null;
            JObject Response = new JObject();
            Response.Add("RequestID", aResponseIntegrationData.requestId);
            try
            {
                // A row with both amounts above zero gives two lines. A row with neither above
                // zero is dropped. For example, debt 100 with credit 0 gives one debit line.
                var ToDebitlist = aResponseIntegrationData.IntegrationDatas.Where(x => x.debtAmount > 0).ToList();
                var ToCreditlist = aResponseIntegrationData.IntegrationDatas.Where(x => x.creditAmount > 0).ToList();
                Fisana = kernel.yeniFis(sirket);
                Fisana.TransactSupport = false;
                // The period code is year/month, so "2025/12" gives AyKodu 12. A value without a
                // slash throws and ends as a failed result.
                string[] PeriodParts = aResponseIntegrationData.periodId.Split('/');
                Fisana.AyKodu = Convert.ToInt32(PeriodParts[1]);
                Fisana.FisTip = TFisType.ftMahsup;
                Fisana.ACIK1 = FisAcik1;
                Fisana.ACIK2 = aResponseIntegrationData.requestId;
                // Dated the last day of month AyKodu in the period's year, so month 2 of a leap
                // year gives day 29. AyKodu outside 1..12 throws.
                int PeriodYear = Convert.ToInt32(PeriodParts[0]);
                Fisana.Tarih = new DateTime(PeriodYear, Fisana.AyKodu, DateTime.DaysInMonth(PeriodYear, Fisana.AyKodu));
                foreach (var item in ToDebitlist)
                {
                    // Each line gets its project and reference codes from the request, and an
                    // extra record tied to the header's Fisno and date.
                    fisanadetay = Fisana.detayYeni();
                    fisanadetay.BorcAlacak = TFisAnaDetayType.fdtBorc;
                    fisanadetay.HesapKodu = item.accountCode;
                    fisanadetay.Aciklama = item.description;
                    fisanadetay.Tutar = item.debtAmount;
                    fisanadetay.ProjeKodu = aResponseIntegrationData.ProjectCode;
                    fisanadetay.RefKodu = aResponseIntegrationData.RefCode;
                    fisanadetay.EvrakTarihi = Fisana.Tarih;
                    fisanadetayek = fisanadetay.detayEkYeni();
                    fisanadetayek.BelgeNo = Fisana.Fisno;
                    fisanadetayek.BelgeTipi = "Ücret Bordrosu İcmali";
                    fisanadetayek.Fisno = Fisana.Fisno;
                    fisanadetayek.Tarih = Fisana.Tarih;
                }
                foreach (var item in ToCreditlist)
                {
                    fisanadetay = Fisana.detayYeni();
                    fisanadetay.BorcAlacak = TFisAnaDetayType.fdtAlacak;
                    fisanadetay.HesapKodu = item.accountCode;
                    fisanadetay.Aciklama = item.description;
                    fisanadetay.Tutar = item.creditAmount;
                    fisanadetay.ProjeKodu = aResponseIntegrationData.ProjectCode;
                    fisanadetay.RefKodu = aResponseIntegrationData.RefCode;
                    fisanadetay.EvrakTarihi = Fisana.Tarih;
                    fisanadetayek = fisanadetay.detayEkYeni();
                    fisanadetayek.BelgeNo = Fisana.Fisno;
                    fisanadetayek.BelgeTipi = "Ücret Bordrosu İcmali";
                    fisanadetayek.Fisno = Fisana.Fisno;
                    fisanadetayek.Tarih = Fisana.Tarih;
                }
                // Saves the voucher. The queries below look it up by its AyKodu and Fisno.
                Fisana.kayitYeni();
                NetRS RS = kernel.yeniNetRS(sirket);
                string MUHMAS_GUID = "";
                StringBuilder SQL = new StringBuilder();
                // Joins the header to its lines by month and voucher number. If the query opens,
                // the first row's GUID is kept; otherwise Guid stays "" and the call still
                // succeeds.
                SQL.AppendLine("SELECT  DISTINCT MAS_FISNO,MASACIK1,TARIH,GUID FROM MUHMAS, MUHFIS");
                SQL.AppendLine($"WHERE ( MUHMAS.AY_KODU = '{Fisana.AyKodu}'");
                SQL.AppendLine("AND MUHMAS.MAS_FISNO = '" + Fisana.Fisno + "'");
                SQL.AppendLine("AND MASACIK1 = '" + FisAcik1 + "' ");
                SQL.AppendLine("AND (MUHMAS.AY_KODU = MUHFIS.AY_KODU) AND(MUHMAS.MAS_FISNO = MUHFIS.FISNO))");
                if (RS.Ac(SQL.ToString()))
                {
                    RS.IlkK();
                    MUHMAS_GUID = RS.FieldByName("GUID").AsString;
                }
                NetRS RS1 = kernel.yeniNetRS(sirket);
                SQL = new StringBuilder();
                // Sets BELGE_NO on every extra record of this month and voucher number to Fisno as
                // it stands after saving.
                SQL.AppendLine("UPDATE MUHFISEK SET BELGE_NO='" + Fisana.Fisno + "'");
                SQL.AppendLine($"WHERE (MUHAY_KODU = '{Fisana.AyKodu}'");
                SQL.AppendLine("AND MUHFISNO = '" + Fisana.Fisno + "')");
                RS1.Calistir(SQL.ToString());
                Response.Add("Fisno", Fisana.Fisno);
                Response.Add("Ay_Kodu", Fisana.AyKodu);
                Response.Add("Guid", MUHMAS_GUID);
                // The GUID is returned as voucherNo, and isVoucherNoExist searches by that value.
                return new ErpIntegrationResult() { IsSuccess = true, Data = Response, voucherNo = MUHMAS_GUID };
            }
            catch (Exception ex)
            {
                Response.Add("Exception", ex.Message);
                return new ErpIntegrationResult() { IsSuccess = false, ExceptionMsg = ex.Message, Data = Response };
            }
            finally
            {
                // Runs on success and on failure, releasing the header and the last line object.
                if (fisanadetay != null && Marshal.IsComObject(fisanadetay))
                    Marshal.ReleaseComObject(fisanadetay);
                if (Fisana != null && Marshal.IsComObject(Fisana))
                    Marshal.ReleaseComObject(Fisana);
            }
        }
        /// <summary>
        /// HashCode is set to TrustedKey before the company is opened. The handle is stored in the
        /// field and also returned.
        /// </summary>
        private Sirket CreateNewSirket(NetsisLoginIfo Logininfo)
        {
            kernel.HashCode = Logininfo.TrustedKey;
            sirket = kernel.yeniSirketWithToken((TVTTipi)Logininfo.dbType,
                        Logininfo.dbname, Logininfo.dbusername, Logininfo.dbuserpwd,
                        Logininfo.ErpUsername, Logininfo.ErpUserPass, Logininfo.SSOToken, Logininfo.ErpBranch, true);
            return sirket;
        }
        /// <summary>
        /// Releases the company first, then frees the Netsis library, then releases the kernel.
        /// </summary>
        public void Dispose()
        {
            if (Marshal.IsComObject(sirket))
                Marshal.ReleaseComObject(sirket);
            kernel.FreeNetsisLibrary();
            if (Marshal.IsComObject(kernel))
                Marshal.ReleaseComObject(kernel);
        }
        /// <summary>
        /// Takes voucher GUIDs and returns "AY_KODU-MAS_FISNO" codes, such as "12-5", not the GUIDs
        /// passed in. Any error returns null.
        /// </summary>
        public List<string> isVoucherNoExist(List<string> VoucherNoList)
        {
            NetRS RS = null;
            try
            {
                // Single quotes are doubled and a null item becomes ''. So ["a'b", "c"] gives
                // ('a''b', 'c'), and an empty list gives "()".
                string values = "(" + string.Join(", ", VoucherNoList.Select(t => "'" + t?.Replace("'", "''") + "'")) + ")";
                RS = kernel.yeniNetRS(sirket);
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine("SELECT  DISTINCT GUID ,MAS_FISNO,MUHMAS.AY_KODU FROM MUHMAS, MUHFIS");
                SQL.AppendLine($"WHERE ( MASACIK1 = '" + FisAcik1 + "' ");
                SQL.AppendLine($"AND GUID in " + values + "  ");
                SQL.AppendLine("AND (MUHMAS.AY_KODU = MUHFIS.AY_KODU) AND(MUHMAS.MAS_FISNO = MUHFIS.FISNO))");
                RS.Ac(SQL.ToString());
                List<string> ExicstingVoucherNoList = new List<string>();
                // Reads from the current row until EOF and adds one code per matching row.
                while (!RS.EOF)
                {
                    var NetsisTransactionCode = RS.FieldByName("AY_KODU").AsString + "-" + RS.FieldByName("MAS_FISNO").AsString;
                    ExicstingVoucherNoList.Add(NetsisTransactionCode);
                    RS.SonrakiK();
                }
                return ExicstingVoucherNoList;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (RS != null && Marshal.IsComObject(RS))
                    Marshal.ReleaseComObject(RS);
            }
        }
        /// <summary>
        /// Reads yedek11 from the current PARAM row and stores ProjeKodu as true only for an exact
        /// "E", so "e" gives false. Any error is swallowed and the key is left out, so readers must
        /// check that the key exists.
        /// </summary>
        private void FillErpParams()
        {
            NetRS RSA = null;
            try
            {
                RSA = kernel.yeniNetRS(sirket);
                StringBuilder SQL = new StringBuilder();
                SQL.AppendLine("SELECT  * FROM PARAM");
                RSA.Ac(SQL.ToString());

                string yedek11 = RSA.FieldByName("yedek11").AsString;
                ErpParams.Add("ProjeKodu", yedek11 == "E");
            }
            catch (Exception)
            {

            }
            finally
            {
                if (RSA != null && Marshal.IsComObject(RSA))
                    Marshal.ReleaseComObject(RSA);
            }

        }
    }
}
