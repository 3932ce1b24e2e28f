using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads an App Store receipt: a DER PKCS#7 signed-data container whose payload is a SET of
/// attributes (SEQUENCE of INTEGER type, INTEGER version, OCTET STRING value). Attribute 17 holds
/// one in-app purchase, itself such a SET (1701 quantity, 1702 product id).
/// </summary>
public class IAP
{
    public class AppReceipt
    {
        public List<InAppPurchaseReceipt> in_app = new List<InAppPurchaseReceipt>();
    }

    public class InAppPurchaseReceipt
    {
        public string product_id;
        public int quantity;
    }

    private const int TAG_INTEGER = 0x02;
    private const int TAG_OCTET_STRING = 0x04;
    private const int TAG_UTF8_STRING = 0x0C;
    private const int TAG_SEQUENCE = 0x30;
    private const int TAG_SET = 0x31;
    private const int TAG_CONTEXT_0 = 0xA0;

    private const int ATTRIBUTE_IN_APP = 17;
    private const int ATTRIBUTE_QUANTITY = 1701;
    private const int ATTRIBUTE_PRODUCT_ID = 1702;

    // Returns null when the file is missing or can't be read as a receipt.
    public static AppReceipt LoadReceiptFile(string path)
    {
        if (!File.Exists(path)) {
            return null;
        }
        try {
            byte[] data = File.ReadAllBytes(path);
            int pos = 0;
            Enter(data, ref pos, TAG_SEQUENCE);     // ContentInfo
            Skip(data, ref pos);                    // contentType (signedData)
            Enter(data, ref pos, TAG_CONTEXT_0);
            Enter(data, ref pos, TAG_SEQUENCE);     // SignedData
            Skip(data, ref pos);                    // version
            Skip(data, ref pos);                    // digestAlgorithms
            Enter(data, ref pos, TAG_SEQUENCE);     // encapContentInfo
            Skip(data, ref pos);                    // eContentType (data)
            Enter(data, ref pos, TAG_CONTEXT_0);
            Enter(data, ref pos, TAG_OCTET_STRING);

            AppReceipt receipt = new AppReceipt();
            ReadAttributes(data, pos, (int type, int start) => {
                if (type == ATTRIBUTE_IN_APP) {
                    receipt.in_app.Add(ReadInAppPurchase(data, start));
                }
            });
            return receipt;
        }
        catch (Exception e) {
            Analytics.LogException(e, false);
            return null;
        }
    }

    private static InAppPurchaseReceipt ReadInAppPurchase(byte[] data, int pos)
    {
        InAppPurchaseReceipt purchase = new InAppPurchaseReceipt();
        ReadAttributes(data, pos, (int type, int start) => {
            if (type == ATTRIBUTE_QUANTITY) {
                purchase.quantity = ReadInteger(data, ref start);
            }
            else if (type == ATTRIBUTE_PRODUCT_ID) {
                int end = Enter(data, ref start, TAG_UTF8_STRING);
                purchase.product_id = Encoding.UTF8.GetString(data, start, end - start);
            }
        });
        return purchase;
    }

    // Calls onAttribute(type, start of the value's contents) for each attribute of the SET at pos.
    private static void ReadAttributes(byte[] data, int pos, Action<int, int> onAttribute)
    {
        int end = Enter(data, ref pos, TAG_SET);
        while (pos < end) {
            int attributeEnd = Enter(data, ref pos, TAG_SEQUENCE);
            int type = ReadInteger(data, ref pos);
            ReadInteger(data, ref pos);             // version
            Enter(data, ref pos, TAG_OCTET_STRING);
            onAttribute(type, pos);
            pos = attributeEnd;
        }
    }

    private static int ReadInteger(byte[] data, ref int pos)
    {
        int end = Enter(data, ref pos, TAG_INTEGER);
        int value = (sbyte)data[pos];
        for (int i = pos + 1; i < end; ++i) {
            value = (value << 8) | data[i];
        }
        pos = end;
        return value;
    }

    // Moves pos past the element's tag and length to its contents and returns where they end.
    private static int Enter(byte[] data, ref int pos, int tag)
    {
        if (data[pos] != tag) {
            throw new FormatException("Receipt: tag 0x" + data[pos].ToString("X2") + " at " + pos + ", expected 0x" + tag.ToString("X2"));
        }
        int length = data[pos + 1];
        pos += 2;
        if (length >= 0x80) {
            int count = length & 0x7F;
            length = 0;
            while (count-- > 0) {
                length = (length << 8) | data[pos++];
            }
        }
        return pos + length;
    }

    private static void Skip(byte[] data, ref int pos)
    {
        pos = Enter(data, ref pos, data[pos]);
    }
}
