namespace Licensing{using System;using System.Collections.Specialized;using System.IO;using System.Security.Cryptography;using System.Text;using System.Xml;using RpucRppPEr2cXcBEXfN;using rNPQqFev4y1OPM2LJHN;using CmH7mOpEqlRUxTaK1ZR;using eG1LmwpLIn5GKlwYoVJ;using qJwOAepqr6evGZ5F5wC;using EnterpriseDT.Util.License;using hdnshmpJC8BgS0KaOin;
/// <summary> Reads the data of an activation key, which is decrypted
///      with an RSA public key
/// </summary>
class ActivationLicense{
    /// <summary>Hash of the machine id contained in the key</summary>
private byte[] keyMachineId;
    /// <summary>The options contained in this license</summary>
private bool[] options;
    /// <summary>The name contained in this license</summary>
		private string productName;
    /// <summary>Time after which this license is invalid</summary>
private System.DateTime expiryDate;
    /// <summary>The raw activation key</summary>
private string rawKey;
    /// <summary>The edition this license enables</summary>
private Edition edition;
    /// <summary>The machine id this license is checked against</summary>
private string machineId;
    /// <summary>Defines whether the key data has been read</summary>
private bool keyRead;
    /// <summary>The public key used to decrypt the activation key</summary>
private RsaKeyReader publicKey;
    /// <summary>Defines if the licences machine id is valid</summary>
private bool machineMatched;
    /// <summary>Defines if the licence matches this machine and is in date</summary>
		private bool valid;
    /// <summary>Last error encountered</summary>
private string errorMessage;
    /// <summary>
    /// Construct an ActivationKey using specified public key.
    /// </summary>
    /// <param name="publicKeyStr">A public key string</param>
    /// <param name="activationKey">Raw activation key</param>
    internal ActivationLicense(string publicKeyStr, string activationKey){if(publicKeyStr==null||activationKey==null)throw new ArgumentNullException();
// Whitespace is stripped so a key pasted across several lines still decodes as Base64.
// ActivationKeyText returns this stripped form, not the text as given.
rawKey=activationKey.Replace("\r","").Replace("\n","").Replace(" ",""); // clear newline, carriage return and spaces

// A null machine id makes CheckKey fetch the local machine id when it first runs.
machineId=null;
// The reader is built outside the try block, so a bad public key string throws out of the
// constructor. A bad activation key only sets errorMessage.
publicKey=new RsaKeyReader(publicKeyStr);
// Read the key data
try{ReadKey();keyRead=true;
// Verify machine id and expiry date
valid=CheckKey();}

catch(System.Exception){errorMessage="Failed to read activation key";}
}
/// <summary>
    /// Construct an ActivationKey using specified public key.
    /// </summary>
    /// <param name="publicKeyStr">A public key string</param>
    /// <param name="activationKey">Raw activation key</param>
    /// <param name="machineId">Local machine id string</param>
    internal ActivationLicense(string publicKeyStr, string activationKey, string machineId){
// This constructor is the same as the one above, except that the machine id comes from the caller.
rawKey=activationKey.Replace("\r","").Replace("\n","").Replace(" ",""); // clear newline, carriage return and spaces
// If this is null, CheckKey falls back to the local machine id.
this.machineId=machineId;
// Any exception from the key reader is thrown to the caller, because it is not inside the try.
publicKey=new RsaKeyReader(publicKeyStr);
// Read the key data
try{if(ReadKey()){keyRead=true;valid=CheckKey();}}
catch(Exception){errorMessage="Failed to read activation key";}}
/// <summary>
    /// Read the activation key.
    /// </summary>
    /// <returns>True if the key was decrypted, false otherwise</returns>
private bool ReadKey(){byte[]encrypted=Base64Codec.gCiPubHkT(rawKey);ActivationCipher cipher=new ActivationCipher(publicKey.eDpb0EZnl(),publicKey.gCiPubHkT());
// Decrypt it
byte[]data=cipher.bNlnB1RYR(encrypted);
// Check file identifier
byte[]magic=Encoding.ASCII.GetBytes("NORREMEX");byte[]header=new byte[magic.Length];int pos=0;System.Array.Copy(data,pos,header,0,magic.Length);pos+=magic.Length;
// After decryption the layout is: "NORREMEX" (3 bytes), the name length as two ASCII digits, the name,
// a 16-byte hash of the machine id, the edition as two ASCII digits, the expiry date as yyyyMMdd
// (8 bytes), and one flag byte. For example, the name "Pro" is stored as "03Pro", which makes the
// data 3+2+3+16+2+8+1 = 35 bytes. A buffer that is too short or holds non-digits throws, and the
// constructor turns that into "Failed to read activation key".
if(!ByteArrayComparer.eDpb0EZnl(header,magic)){errorMessage="Failed to decrypt activation key";return false;}
// Get name size
byte[]sizeBytes=new byte[2];System.Array.Copy(data,pos,sizeBytes,0,sizeBytes.Length);pos+=sizeBytes.Length;int nameSize=int.Parse(Encoding.ASCII.GetString(sizeBytes));
// Get name
byte[]nameBytes=new byte[nameSize];System.Array.Copy(data,pos,nameBytes,0,nameSize);productName=Encoding.ASCII.GetString(nameBytes);pos+=nameSize;
// Get machine id
keyMachineId=new byte[16];System.Array.Copy(data,pos,keyMachineId,0,16);pos+=16;
// Get edition
byte[]editionBytes=new byte[2];System.Array.Copy(data,pos,editionBytes,0,2);edition=(Edition)int.Parse(System.Text.Encoding.ASCII.GetString(editionBytes));pos+=2;
// Get expiry date
byte[]dateBytes=new byte[8];System.Array.Copy(data,pos,dateBytes,0,8);expiryDate=System.DateTime.ParseExact(System.Text.Encoding.ASCII.GetString(dateBytes),"yyyyMMdd",System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None);pos+=8;
// Get options
byte flags=data[pos];
// Option i is true when the flag byte shares a set bit with mask i. The array length comes from
// the mask table.
options=new bool[FlagMasks.RQXu1sHJl.Length];for(int bit=0;bit<8;bit++){if((flags&(byte)FlagMasks.RQXu1sHJl[bit])!=0){options[bit]=true;}else{options[bit]=false;}}
// keyRead is only set after this returns true, so a bad magic header leaves both keyRead and valid
// false.
return true;}
    /// <summary>
    /// Check the local machine id against the one in this activation key.
    /// </summary>
    /// <returns>True if okay, false if it does not match</returns>
private bool CheckKey(){
// Read the machine ID for this computer
MD5 md=MD5.Create();
// MD5 gives 16 bytes, the same length as the stored machine id. ASCII encoding turns every
// non-ASCII character into '?', so two ids that differ only in such characters hash the same.
if(machineId==null)machineId=MachineIdProvider.eDpb0EZnl();byte[]hash=md.ComputeHash(Encoding.ASCII.GetBytes(machineId));
// Compare machine ID bytes
if(keyMachineId==null||keyMachineId.Length!=hash.Length){errorMessage="Mismatch in machine id";return false;}
// A single byte that differs rejects the key.
for(int i=0;i<keyMachineId.Length;i++){if(keyMachineId[i]!=hash[i]){errorMessage="Mismatch in machine id";return false;}}
// This is set before the expiry check, so a caller can tell a wrong machine from an expired key.
// For an expired key on the right machine, MachineMatched is true and IsValid is false.
machineMatched=true;
// Check expiry date
if(expiryDate.CompareTo(System.DateTime.Now)<=0){errorMessage="License has expired";return false;}
// The expiry date is parsed with a time of 00:00 and compared with local time. The key stops being
// valid at local midnight at the start of its expiry day.
return true;}
/// <summary>
    /// Get condition to check the machine ID.
    /// </summary>
    internal bool MachineMatched(){return machineMatched;}
/// <summary>
    /// Get whether the key data has been read.
    /// </summary>
    internal bool KeyRead(){return keyRead;}
/// <summary>
    /// Get whether the license matches this machine and is in date.
    /// </summary>
internal bool IsValid(){return valid;}
    /// <summary>
    /// Get last error message.
    /// </summary>
    internal string ErrorMessage(){return errorMessage;}
    /// <summary>
    /// Get the actual name contained in this license (May be null)
    /// </summary>
    internal string ProductName(){return productName;}
    /// <summary>
    /// Get the time after which this license is invalid
    /// </summary>
    internal System.DateTime ExpiryDate(){return expiryDate;}
    /// <summary>
    /// Get the raw key
    /// </summary>
    internal string ActivationKeyText(){return rawKey;}
    /// <summary>
    /// Get the first option in this license.
    /// </summary>
    /// <returns>Valid status</returns>
    internal bool IsFirstFlagSet(){return options[0];}
    /// <summary>
    /// Returns the edition this license enables.
    /// </summary>
    public Edition Edition(){return edition;}
/// <summary>
    /// Get the options in this license
    /// </summary>
    internal bool[] FlagBits(){return options;}
}
}
