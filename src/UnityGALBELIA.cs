/*
 * Constants, a factory and parsers for a campaign service. Results come back as newline-separated
 * text, and each nested record type reads it in fixed-size groups of fields: 7 for
 * AppCampInfoData, 5 for AppCampaignData and 4 for AppCampDistCdData. Integer fields go through
 * int.Parse. The base operation methods return null, so working operations come only from the
 * subclass that Create builds.
 */
using System;

public class UnityGALBELIA
{
    public const int RESULT_SUCCESS = 0;

    public const int RESULT_MAINTENANCE = 6;

    public const int RESULT_NG = 9;

    public const int CAMPAIGN_LIST_TYPE_CURRENT = 0;

    public const int CAMPAIGN_LIST_TYPE_FUTURE = 1;

    public const int CAMPAIGN_LIST_TYPE_OVER = 2;

    public const int CAMPAIGN_LIST_TYPE_ALL = 3;

    /// <summary>
    /// STATUS_NG and RESULT_NG both equal 9, so a bare 9 is only meaningful once you know which set
    /// of codes the value came from.
    /// </summary>
    public const int STATUS_OK = 1;

    public const int STATUS_NG = 9;

    public const int STATUS_CAMPAIGN_IS_OVER = 4;

    public const int STATUS_CAMPAIGN_NOT_EXISTS = 5;

    public const int STATUS_CAMPAIGN_EXISTS = 6;

    public const int STATUS_NOT_HAVE_AUTHORITY = 10;

    public const int CAMPAIGN_TYPE_CHECK_PASSCODE = 0;

    public const int CAMPAIGN_TYPE_DISTRIBUTE_PASSCODE = 1;

    /// <summary>
    /// The constructor is protected, so outside code gets an instance through Create or a subclass.
    /// </summary>
    protected UnityGALBELIA()
    {
    }

    /// <summary>
    /// Null or empty input gives zero fields, so every Parse then returns an empty array. A
    /// trailing newline adds one empty field, which the whole-record division drops.
    /// </summary>
    private static string[] UnpackString(string arg)
    {
        return !string.IsNullOrEmpty(arg) ? arg.Split('\n') : new string[0];
    }

    /// <summary>
    /// Always returns an AndroidGALBELIA, whatever the platform.
    /// </summary>
    public static UnityGALBELIA Create()
    {
        return new AndroidGALBELIA();
    }

    /// <summary>
    /// The default of 0 is CAMPAIGN_LIST_TYPE_CURRENT. The base version returns null, so callers
    /// must check for null unless they hold an overriding subclass.
    /// </summary>
    public virtual GALBELIAOperation GetInfoOperation(int listType = 0)
    {
        return null;
    }

    public virtual GALBELIAOperation GetDistCodeOperation(string campaignId)
    {
        return null;
    }

    public virtual GALBELIAOperation VerifyCodeOperation(string campaignId, string passCode)
    {
        return null;
    }

    public class AppCampInfoData
    {
        public string campaignId;

        public string campaignName;

        public int status;

        public int campaignType;

        public string msg1;

        public string msg2;

        public string msg3;

        public AppCampInfoData()
        {
        }

        public static AppCampInfoData[] Parse(string arg)
        {
            string[] fields = UnpackString(arg);
            // Integer division drops an incomplete trailing record; for example, 15 fields give 2
            // records and field 15 is ignored.
            int count = fields.Length / 7;
            AppCampInfoData[] result = new AppCampInfoData[count];
            // Any exception, such as int.Parse failing on a status field, throws away the whole
            // result, including records already filled, rather than returning a partial array.
            try
            {
                for (int i = 0; i < count; i++)
                {
                    int offset = i * 7;
                    result[i] = new AppCampInfoData();
                    result[i].campaignId = fields[offset];
                    result[i].campaignName = fields[offset + 1];
                    // int.Parse throws FormatException on empty or non-numeric text and
                    // OverflowException outside the Int32 range; both land in the catch below.
                    result[i].status = int.Parse(fields[offset + 2]);
                    result[i].campaignType = int.Parse(fields[offset + 3]);
                    result[i].msg1 = fields[offset + 4];
                    result[i].msg2 = fields[offset + 5];
                    result[i].msg3 = fields[offset + 6];
                }

                return result;
            }
            catch (Exception)
            {
                return new AppCampInfoData[0];
            }
        }
    }

    public class AppCampaignData
    {
        public int status;

        public int restype;

        public string returnInfo1;

        public string returnInfo2;

        public string returnInfo3;

        public AppCampaignData()
        {
        }

        public static AppCampaignData[] Parse(string arg)
        {
            string[] fields = UnpackString(arg);
            // Each record is 5 fields in order: status, restype and three return strings. For
            // example, 10 fields give 2 records.
            int count = fields.Length / 5;
            AppCampaignData[] result = new AppCampaignData[count];
            try
            {
                for (int i = 0; i < count; i++)
                {
                    int offset = i * 5;
                    result[i] = new AppCampaignData();
                    result[i].status = int.Parse(fields[offset]);
                    result[i].restype = int.Parse(fields[offset + 1]);
                    result[i].returnInfo1 = fields[offset + 2];
                    result[i].returnInfo2 = fields[offset + 3];
                    result[i].returnInfo3 = fields[offset + 4];
                }

                return result;
            }
            catch (Exception)
            {
                return new AppCampaignData[0];
            }
        }
    }

    public class AppCampDistCdData
    {
        public string campaignId;

        public string distCampaignId;

        public int status;

        public string returnCode;

        public AppCampDistCdData()
        {
        }

        public static AppCampDistCdData[] Parse(string arg)
        {
            string[] fields = UnpackString(arg);
            // Each record is 4 fields in order: campaignId, distCampaignId, status and returnCode;
            // 9 fields give 2 records and drop the last.
            int count = fields.Length / 4;
            AppCampDistCdData[] result = new AppCampDistCdData[count];
            try
            {
                for (int i = 0; i < count; i++)
                {
                    int offset = i * 4;
                    result[i] = new AppCampDistCdData();
                    result[i].campaignId = fields[offset];
                    result[i].distCampaignId = fields[offset + 1];
                    result[i].status = int.Parse(fields[offset + 2]);
                    result[i].returnCode = fields[offset + 3];
                }

                return result;
            }
            catch (Exception)
            {
                return new AppCampDistCdData[0];
            }
        }
    }
}
