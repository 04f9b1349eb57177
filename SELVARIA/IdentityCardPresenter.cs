using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using SELVARIA.AnsiD20;
using SELVARIA.Functional;
using SELVARIA.Schemas;

namespace SELVARIA
{
  /// <summary>
  /// Presenter object for Driver's license, Id Card, and Veteran Authorization data.
  /// Encapsulates a dictionary of string tagged values from a PDF417 barcode
  /// and presents a filtered and validated view into the values
  /// </summary>
  public class IdentityCardPresenter : ISupportedFields, IAamvaDriverLicense
  {
    private readonly Dictionary<string, string> _parsed;
    private static readonly Dictionary<string, string> _iinJurisdictionName;
    private static readonly Dictionary<string, string> _jciin;
    private static readonly Dictionary<string, string> _iinjc;
    private static readonly Dictionary<string, Schema> _schemas;

    static IdentityCardPresenter()
    {
      _schemas = LoadSchemaClasses();
      suffixes = new[] { "JR", "SR", "JR.", "SR.", "II", "III", "IV", "MD", "PHD", "PH.D", "M.D.", "4TH", "2ND", "3RD", "1ST", "4TH", "5TH", "6TH", "7TH", "VII", "8TH", "VIII", "9TH" };
      nameSeparators = new[] { ',', '$', '@', ' ', '\\', '/', '-', '^', '\t', '\n', '\r' };

      _iinJurisdictionName = new Dictionary<string, string>();
      _jciin = new Dictionary<string, string>();
      _iinjc = new Dictionary<string, string>();

      //Load up the jurisdiction - iin table
      foreach (string line in AamvaParserResources.dliin.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
      {
        if (!string.IsNullOrEmpty(line))
        {
          var tokens = line.Trim().Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);

          if (tokens.Length >= 3)
          {
            // Every line must give three distinct lookups. A repeated key in any column makes Add
            // throw during type initialization.
            _iinJurisdictionName.Add(tokens[0], tokens[2]);
            _jciin.Add(tokens[1], tokens[0]);
            _iinjc.Add(tokens[0], tokens[1]);
          }
        }
      }
    }

    /// <summary>
    /// Instantiates a new IdentityCardPresenter with the given fields
    /// <param name="fields">The parsed dictionary of fields to initialize this object</param>
    /// <exception cref="System.ArgumentNullException">Thrown when the given dictionary is null</exception>
    /// </summary>
    public IdentityCardPresenter(Dictionary<string, string> fields)
    {
      _parsed = fields ?? throw new ArgumentNullException(nameof(fields));
      // A missing DTYPE defaults to "DL". This adds the key to the dictionary the caller passed
      // in, so the caller sees the change.
      if (!_parsed.ContainsKey("DTYPE"))
        _parsed.Add("DTYPE", "DL");
    }

    /// <summary>
    /// Gets an empty instance of the presenter
    /// </summary>
    public static IdentityCardPresenter Empty => new IdentityCardPresenter(new Dictionary<string, string>());

    /// <summary>
    /// Gets the dictionary of all raw parsed tagged values
    /// </summary>
    public Dictionary<string, string> ParsedFields => _parsed;

    /// <summary>
    /// Gets or sets the type of data parsed that gave this object
    /// </summary>
    public ParserType ParserType { get; set; }

    /// <summary>
    /// Attempts to parse a date from the string, date, in format of yyyyMMdd.
    /// If this format is not matched, then MMddyyyy is attempted.
    /// If neither is able to match, null is returned
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    private static Nullable<DateTime> ParseDate(string date)
    {
      // yyyyMMdd is tried first and MMddyyyy second. A string that fits neither, including an
      // empty one, yields null, which callers turn into Nothing.
      if (DateTimeExtension.TryParseExact(date, "yyyyMMdd", null, DateTimeStyles.None, out var dt) ||
          DateTimeExtension.TryParseExact(date, "MMddyyyy", null, DateTimeStyles.None, out dt))
        return dt;
      return null;
    }

    /// <summary>
    /// Gets the stored document type
    /// </summary>
    /// <returns></returns>
    private string GetDocumentType()
    {
      return GetAnyValue("DTYPE");
    }

    /// <summary>
    /// Returns the the two letter state code for the government the ID was issued by.
    /// </summary>
    /// <returns></returns>
    private string GetJC()
    {
      // Mailing jurisdiction is checked before residence, then the generic tags, in this order.
      return GetAnyValue( "MailingJurisdictionCode", "ResidenceJurisdictionCode", "JC", "JurisdictionCode", "State");
    }

    /// <summary>
    /// Gets the issuer identification number.
    /// </summary>
    /// <returns></returns>
    private string GetIIN()
    {
      return GetAnyValue( "IIN");
    }

    /// <summary>
    /// Loads the schema classes from this assembly and maps them to their jurisdiction code defined in the attribute.
    /// </summary>
    /// <returns></returns>
    private static Dictionary<string, Schema> LoadSchemaClasses()
    {
      var set = new Dictionary<string, Schema>();
      //search for all schemas and map them to their jursdiction code
      foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
      {
        // Every type in this assembly that carries SchemaAttribute is created by name. It
        // therefore needs a public parameterless constructor and must derive from Schema, or the
        // cast fails.
        var attribute = (SchemaAttribute)Attribute.GetCustomAttribute(type, typeof(SchemaAttribute));
        if (attribute != null)
        {
          var schema = (Schema)Assembly.GetExecutingAssembly().CreateInstance(type.FullName);
          // Each jurisdiction code may have only one schema. A duplicate makes Add throw inside
          // the static constructor, and then the whole type becomes unusable.
          set.Add(attribute.JC, schema);
        }
      }

      return set;
    }

    /// <summary>
    /// Gets the schema associated with this IdentityCardPresenter given the jurisdiction code.
    /// </summary>
    /// <returns></returns>
    private Schema GetSchema()
    {
      // The issuer derived from the IIN is preferred over the jurisdiction code read from the
      // card. The schema is chosen by the first of these that is non-empty, and null means no
      // per-issuer rules apply.
      var code = IssuedBy.EncodedOrInferred().Return();
      if (string.IsNullOrEmpty(code)) 
        code = JurisdictionCode.EncodedOrInferred().Return();
      if (string.IsNullOrEmpty(code)) return null;

      if (_schemas.TryGetValue(code, out var schema))
        return schema;
      return null;
    }

    /// <summary>
    /// Gets the first non empty value stored from the given array of keys
    /// </summary>
    /// <param name="keys"></param>
    /// <returns></returns>
    internal string GetAnyValue(params string[] keys)
    {
      if (keys == null) throw new ArgumentNullException(nameof(keys));
      foreach (var key in keys)
      {
        if (_parsed.TryGetValue(key, out var value))
          if (!string.IsNullOrEmpty(value))
            return Regex.Replace(value, @"[^\x20-\x7E]", " ").Trim();
      }
      return string.Empty;
    }




    /// <summary>
    /// Gets the first name from a full name, returns empty if no data
    /// </summary>
    /// <returns></returns>
    private string GetFirstNameFromFullName( Schema schema)
    {
      var fullName = GetAnyValue( "Name");
      if (string.IsNullOrEmpty(fullName)) return string.Empty;


      string value = string.Empty;
      // A schema returning true supplies the first name directly. Otherwise the generic guess
      // below is used.
      if( schema != null && schema.FirstName( this, ref value))
        return value;

      return GuessFirstNameFromFullName(fullName, schema);
    }

    /// <summary>
    /// Attempts to first obtain the first name using the schema than as a last resort figures out the first name based on common guessing schemes
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="schema"></param>
    /// <returns></returns>
    private string GuessFirstNameFromFullName(string fullName, Schema schema)
    {
      // Only ',', '$' and '@' split here, so spaces inside a part are kept. A schema parse, if
      // available, overrides this guess.
      var tokens = fullName.Split(new[] { ',', '$', '@' }, StringSplitOptions.RemoveEmptyEntries);

      var name = GetFullNameFromSchema(fullName, schema);
      if( name != null)
        return name.FirstName;

      tokens = GuessNameOrder(tokens);
      if (tokens.Length > 2)
      {
        // With three or more elements, the order is taken as last, first, middle, so index 1 is
        // the first name.
        return tokens[1];
      }
      else if (tokens.Length > 1)
      {
        // With two elements, the second holds the given names. For example, "SMITH,JOHN Q" gives
        // "JOHN".
        tokens = tokens[1].Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        return tokens[0];
      }
      else
      {
        // With no separators the name is read as "first middle last" split by spaces. For example,
        // "JOHN Q SMITH" gives "JOHN". This assumes fullName is non-empty, which the caller
        // checks.
        tokens = fullName.Split( new[] {' '}, 3, StringSplitOptions.RemoveEmptyEntries);
        return tokens[0];
      }
    }

    /// <summary>
    /// Attempts to guess the order of the given array of name elements with the given assumptions.
    ///
    /// <para>Assumptions</para>
    /// <para>0 - If length is not > 2, then return the array as is</para>
    /// <para>1 - If the second value is a suffix, it is removed</para>
    /// <para>2 - Otherwise, if the last value is a suffix, it is removed</para> 
    /// <para>3 - Otherwise, if the second value is a single character, the array is rotated to the right</para>
    ///
    /// </summary>
    private static string[] GuessNameOrder(string[] name)
    {
      if (name.Length > 2)
      {
        // A suffix in second position is dropped. For example, ["SMITH","JR","JOHN"] becomes
        // ["SMITH","JOHN"]. Only one suffix is removed per call.
        if (Regex.Match(name[1], @"^(?<suffix>JR|SR|JR\.|SR\.|III|II|IV|MD|PHD|PH\.D|M\.D\.|4TH|2ND|3RD|1ST|4TH|IV|5TH|6TH|7TH|VIII|VII|8TH|VI|9TH)$", RegexOptions.IgnoreCase ).Success)
        {
          var tokens = name.ToList();
          tokens.RemoveAt(1);
          return tokens.ToArray();
        }
        else if (Regex.Match(name.Last(), @"^(?<suffix>JR|SR|JR\.|SR\.|III|II|IV|MD|PHD|PH\.D|M\.D\.|4TH|2ND|3RD|1ST|4TH|IV|5TH|6TH|7TH|VIII|VII|8TH|VI|9TH)$", RegexOptions.IgnoreCase).Success)
          
          return name.Take( name.Length -1).ToArray();

        else
        {
          // A one-character second element is taken as a middle initial listed last. Rotating
          // right puts the last element first. For example, ["JOHN","Q","SMITH"] becomes
          // ["SMITH","JOHN","Q"], which is the last, first, middle order the callers expect.
          if( name[ 1 ].Length == 1)
          {
            return ROR( name );
          }
        }
      }
      return name;
    }

    /// <summary>
    /// Rotates the array of names to the right
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private static string[] ROR(string[] name)
    {
      var tokens = name.Take(name.Length - 1).ToList();
      tokens.Insert(0, name.Last());
      return tokens.ToArray();
    }

    /// <summary>
    /// Rotates the array of names to the left
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private static string[] ROL(string[] name)
    {
      var tokens = name.Skip(1).ToList();
      tokens.Add(name.First());
      return tokens.ToArray();
    }


    /// <summary>
    /// Returns the family name of the holder. Used to derive the person's primary identifier.
    /// Taken from the LastName field, adjusted by the schema, or inferred from the full name.
    /// </summary>
    protected IDCardField<string> GetLastName()
    {
      var lastName = GetAnyValue( "LastName");
      var fullName = GetAnyValue( "Name");


      var schema = GetSchema();
      schema?.LastName(this, ref lastName);

      // The schema runs before the empty check, so it can fill in or clear the surname. A value
      // from the LastName tag or the schema is marked encoded, and one guessed from Name is marked
      // inferred.
      return string.IsNullOrEmpty(lastName) ? GuessLastNameFromFullName( fullName, schema).Trim().AsInferredOrEmpty() : IDCardHelper.RemoveSuffix(lastName).Trim( nameSeparators ).AsEncodedOrEmpty();
    }

    /// <summary>
    /// Returns the first name of the holder. Used to derive the person's secondary identifier.
    /// 
    /// This implementation attempts to find the first name using multiple fields such as FirstName, GivenName, and Name
    /// </summary>
    protected IDCardField<string> GetFirstName()
    {
      var firstName = GetAnyValue( "FirstName").Trim();
      var givenName = GetFirstNameFromGivenName().Trim();

      // An explicit FirstName tag wins over the first token of GivenName.
      var result = string.IsNullOrEmpty(firstName) ? givenName : firstName;

      var schema = GetSchema();
      schema?.FirstName(this, ref result);

      // Only a value that is still empty after the schema falls back to parsing Name, and that
      // value is marked inferred.
      return string.IsNullOrEmpty(result) ? GetFirstNameFromFullName( schema ).Trim().AsInferredOrEmpty() : IDCardHelper.RemoveSuffix(result).Trim( nameSeparators ).AsEncodedOrEmpty();
    }

    /// <summary>
    /// Returns any additional middle names of the holder. Used to derive the person's middle identifier.
    /// A value of NONE is treated as empty.
    /// This implementation attempts to find the middle name using the MiddleName, GivenName, and Name fields.
    /// </summary>
    protected IDCardField<string> GetMiddleName()
    {
      // A middle name made up only of "NONE" and non-word characters, such as "NONE" or "(NONE)",
      // becomes empty. Any suffix word is stripped as well.
      Func<string, string> RemoveMiddleSuffix = name => Regex.Replace(RemoveSuffix(name).Trim(nameSeparators), @"^\W*NONE\W*$", "", RegexOptions.IgnoreCase);

      var middleName = RemoveMiddleSuffix(GetAnyValue( "MiddleName"));
      var givenMiddleName = RemoveMiddleSuffix(GetMiddleNameFromGivenName());

      var result = string.IsNullOrEmpty(middleName) ? givenMiddleName : middleName;

      var schema = GetSchema();
      schema?.MiddleName(this, ref result);

      // The middle name from Name is marked inferred. A value taken from the MiddleName or
      // GivenName tags, or supplied by the schema, is marked encoded.
      return string.IsNullOrEmpty(result) ? GetMiddleNameFromFullName( schema ).Trim().AsInferredOrEmpty() : result.AsEncodedOrEmpty();
    }


    /// <summary>
    /// Assumes the number of spaces between tokens implies intentional breakage between the elements
    /// <param name="fullName"></param>
    /// <param name="schema"></param>
    /// </summary>
    private string GuessLastNameFromFullName(string fullName, Schema schema)
    {
      var tokens = fullName.Split(new[] { ',', '$', '@' }, StringSplitOptions.RemoveEmptyEntries);

      var name = GetFullNameFromSchema(fullName, schema);
      if (name != null)
        return name.LastName;

      tokens = GuessNameOrder(tokens);
      if (tokens.Length > 1)
      {
        // The first element is the surname once GuessNameOrder has removed suffixes or rotated an
        // initial.
        return tokens[0];
      }
      else 
      {
        // Suffixes are stripped first, then the text is split into at most three parts, and the
        // last part is the surname. For example, "JOHN Q VAN DYKE" gives "VAN DYKE", and "JOHN
        // SMITH" gives "SMITH". A single word gives no last name.
        tokens = RemoveSuffix(fullName).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length > 2)
          return tokens[2];
        else if (tokens.Length > 1)
          return tokens[1];
        else return string.Empty;
      }
    }

    private FullName _cachedFullName;

    /// <summary>
    /// Attempts to parse the given full name using the schema.
    /// <para>Results are cached.</para>
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="schema"></param>
    private FullName GetFullNameFromSchema(string fullName, Schema schema)
    {
      if (schema == null) return null;
      // The first non-null parse is kept for the life of this instance and returned for any later
      // argument. A null result is not cached, so the schema is asked again next time.
      return _cachedFullName = (_cachedFullName ?? schema.ParseFullName(fullName));
    }

    /// <summary>
    /// A suffix only matches when a '$', whitespace, '@' or ',' comes before it, and a separator or
    /// the end of the string comes after. A string that is just "JR" does not match.
    /// </summary>
    private const string _suffixPatternFull = @"([\$\s@,])(?<suffix>JR|SR|JR\.|SR\.|III|II|IV|MD|PHD|PH\.D|M\.D\.|4TH|2ND|3RD|1ST|4TH|IV|5TH|6TH|7TH|VIII|VII|8TH|VI|9TH)([\$\s@,]|$)";
    
    internal static string[] suffixes;
    internal static readonly char[] nameSeparators;

    internal static string RemoveSuffix(string name)
    {
      // Each matched suffix, together with its surrounding separators, is replaced by a single
      // space. For example, "SMITH JR,JOHN" becomes "SMITH JOHN".
      name = Regex.Replace(name, _suffixPatternFull, " ", RegexOptions.IgnoreCase);
      return name;
    }

    /// <summary>
    /// Gets the names from what is assumed to be given from the GivenName tag.
    /// </summary>
    /// <returns></returns>
    protected string GetFirstNameFromGivenName()
    {
      // GivenName is split into at most two tokens, so the first is the first name and the rest is
      // returned by GetMiddleNameFromGivenName. For example, "JOHN Q R" gives "JOHN" and "Q R".
      var tokens = GetAnyValue( "GivenName").Trim().Split(new[] { ',', ' ', '$', '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
      if (tokens.Length == 0) return string.Empty;

      return tokens[0];
    }


    /// <summary>
    /// Gets the names from what is assumed to be given from the GivenName tag.
    /// </summary>
    /// <returns></returns>
    protected string GetMiddleNameFromGivenName()
    {
      var tokens = GetAnyValue(  "GivenName").Trim().Split(new[] { ',', ' ', '$', '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
      // A one-word GivenName has no middle part.
      if (tokens.Length != 2) return string.Empty;
      return tokens[1];
    }

    /// <summary>
    /// Gets the middle name from the full name
    /// </summary>
    /// <returns></returns>
    private string GetMiddleNameFromFullName( Schema schema )
    {
      var fullName = GetAnyValue( "Name" );
      var middleName = GetAnyValue( "MiddleName" );

      // The schema may supply the middle name; if it returns false, the name is guessed from Name.
      if( schema != null && schema.MiddleName( this, ref middleName ) )
        return middleName;

      return GuessMiddleNameFromFullName(fullName, schema);
    }

    /// <summary>
    /// Guesses at the middle name based on full name
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="schema"></param>
    /// <returns></returns>
    private string GuessMiddleNameFromFullName(string fullName, Schema schema)
    {
      var tokens = fullName.Split(new[] { ',', '$', '@' }, StringSplitOptions.RemoveEmptyEntries);

      var name = GetFullNameFromSchema( fullName, schema );
      if( name != null)
        return RemoveSuffix(name.MiddleName);

      tokens = GuessNameOrder(tokens);
      if (tokens.Length > 2)
      {
        // Index 2 holds the middle name in the last, first, middle order produced by
        // GuessNameOrder.
        return tokens[2];
      }
      else if (tokens.Length > 1)
      {
        // The given-name part is split into two pieces. For example, "SMITH,JOHN Q" gives "Q", and
        // "SMITH,JOHN Q R" gives "Q R".
        tokens = tokens[1].Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length > 1)
          return tokens[tokens.Length - 1];
      }
      else
      {
        tokens = RemoveSuffix(fullName).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // Only a three-part name has a middle. For example, "JOHN Q SMITH" gives "Q", while "JOHN
        // SMITH" gives an empty string.
        if (tokens.Length > 2)
          return tokens[1];
      }
      return string.Empty;
    }


    /// <summary>
    /// Attempts to guess the suffix from the full name or last name
    /// </summary>
    /// <returns></returns>
    private string GetSuffix()
    {
      var schema = GetSchema();
      string result = string.Empty;
      var name = GetAnyValue( "Name");
      // A schema returning true decides the suffix outright. Otherwise the LastName tag is
      // searched, or Name when LastName is empty.
      if (schema != null)
        if (schema.NameSuffix(this, ref result))
          return result;


      var lastName = GetAnyValue( "LastName");

      if (string.IsNullOrEmpty(lastName))
        lastName = name;

      var match = Regex.Match(lastName, _suffixPatternFull, RegexOptions.IgnoreCase);

      if (match.Success)
        result = match.Groups["suffix"].Value;

      return result ?? string.Empty;
    }


    /// <summary>Gets a sorted dictionary of non null properties of this object.</summary>
    /// <param name="encodedOnly">if set to <c>true</c> [encoded only].</param>
    /// <returns></returns>
    public SortedDictionary<string, string> ToDictionary(bool encodedOnly = false)
    {
      var dict = new SortedDictionary<string, string>();

      
      var type = GetType();
      var properties = type.GetProperties();
      foreach (var p in properties)
      {
        string key = p.Name;
        object value = p.GetValue(this, null) ?? string.Empty;

        // Only [DataMember] properties are exported. Any exception while reading one property
        // skips just that property. Field types other than the date, bool and string fields are
        // not exported.
        if (p.GetCustomAttributes(false).OfType<DataMemberAttribute>().Any())
        {
          try
          {
            var dateField = value as IDCardField<Nullable<DateTime>>;
            var boolField = value as IDCardField<Nullable<bool>>;
            var stringField = value as IDCardField<string>;

            Nullable<DateTime> dt = null;
            if (dateField != null)
              dt = encodedOnly
                ? IDCardHelper.Return<Nullable<DateTime>>(IDCardHelper.Encoded<Nullable<DateTime>>(dateField), default(Nullable<DateTime>))
                : IDCardHelper.Return<Nullable<DateTime>>(IDCardHelper.EncodedOrInferred<Nullable<DateTime>>(dateField), default(Nullable<DateTime>));

            Nullable<bool> b = null;
            if (boolField != null)
              b = encodedOnly
                ? IDCardHelper.Return<Nullable<bool>>(IDCardHelper.Encoded<Nullable<bool>>(boolField), default(Nullable<bool>))
                : IDCardHelper.Return<Nullable<bool>>(IDCardHelper.EncodedOrInferred<Nullable<bool>>(boolField), default(Nullable<bool>));

            string s = null;
            if (stringField != null)
              s = encodedOnly
                ? IDCardHelper.Return<string>(IDCardHelper.Encoded<string>(stringField), null)
                : IDCardHelper.Return<string>(IDCardHelper.EncodedOrInferred<string>(stringField), null);

            // Dates are written as yyyy-MM-dd, for example 1990-01-02. Booleans are written as
            // "True" or "False".
            if (dt != null)
              s = dt.Value.ToString("yyyy-MM-dd");
            else if (b != null)
              s = b.ToString();


            if (s != null)
              dict.Add(key, s);
          }
          catch( Exception )
          {
          }
        }
      }
      return dict;
    }

    /// <summary>
    /// Gets the country given by the country code tag. Otherwise tries to derive the country from the jurisdiction code
    /// </summary>
    /// <returns></returns>
    private string GetCountry()
    {
      var value = GetAnyValue( "Country" ).Trim();
      if (string.IsNullOrEmpty(value))
      {
        var code = GetAnyValue( "CountryCode", "CountryIdentification");
        
        // Used only when the Country and CountryCode/CountryIdentification tags are all empty. In
        // that case the country comes from the jurisdiction code.
        return string.IsNullOrEmpty(code) ? JC.GetCountry(GetJurisdictionCode()) : ISO3166Alpha3Converter.ToCountry( code );
      }
      return value;
    }

    /// <summary>
    /// Gets the jurisdiction code for this card, based on a JC tag or the IIN tag
    /// </summary>
    /// <returns></returns>
    private string GetJurisdictionCode()
    {
      var value = GetJC();
      if (string.IsNullOrEmpty(value))
      {
        var iin = GetIIN();
        // Used only when no jurisdiction tag is present. An IIN missing from the table leaves the
        // value empty.
        if (!string.IsNullOrEmpty(iin))
          _iinjc.TryGetValue(iin, out value);
      }
      return value ?? string.Empty;
    }

    /// <summary>
    /// Gets the gender as a string based on the lookup values
    /// </summary>
    /// <returns></returns>
    private string GetGender()
    {
      // The comparison is exact and case-sensitive. Any other value, such as "m" or "9", gives an
      // empty string.
      switch (GetAnyValue( "Gender"))
      {
        case "MALE":
        case "M":
        case "1":
          return "Male";
        case "FEMALE":
        case "F":
        case "2":
          return "Female";
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Attempts to get the height of the holder based on formats
    /// </summary>
    /// <returns></returns>
    private string GetHeight()
    {
      var heightFt = GetAnyValue( "HeightFT");
      var heightCm = GetAnyValue( "HeightCM");
      var value = GetAnyValue( "Height");

      if (!string.IsNullOrEmpty(value)) return value; //return whatever they say as height

      if (!string.IsNullOrEmpty(heightFt))
      {
        // The first character is taken as feet and the rest as inches. For example, "511" becomes
        // 5'11". An explicit Height value takes priority over this.
        heightFt = heightFt.Insert(1, "'") + "\"";
        return heightFt;
      }

      if (!string.IsNullOrEmpty(heightCm))
        return heightCm + "cm";

      return value;
    }

    /// <summary>
    /// Specific method to find a boolean value
    /// </summary>
    /// <param name="valueName"></param>
    /// <param name="expectedValue"></param>
    /// <returns></returns>
    private Nullable<bool> IsValue(string valueName, string expectedValue)
    {
      var result = GetAnyValue( valueName);
      if (string.IsNullOrEmpty(result)) return null;
      // Only an exact "1" counts as true. Any other non-empty value is false, and absent or empty
      // is null, which becomes Nothing.
      return result == expectedValue;
    }

    /// <summary>
    /// Gets whether or not the holder is to be considered an organ donor
    /// </summary>
    /// <returns></returns>
    private Nullable<bool> IsOrganDonor()
    {
      return IsValue( "OrganDonor", "1");
    }


    /// <summary>
    /// Returns whether or not the holder is a veteran
    /// </summary>
    /// <returns></returns>
    private Nullable<bool> IsVeteran()
    {
      return IsValue( "Veteran", "1");
    }

    /// <summary>
    /// Returns whether or not the holder has a limited duration document
    /// </summary>
    /// <returns></returns>
    private Nullable<bool> IsLimitedDurationDocument()
    {
      return IsValue( "LimitedDurationDocumentIndicator", "1");
    }

    /// <summary>
    /// Gets the fifth character of the JAA code from the barcode data
    /// </summary>
    /// <returns></returns>
    private Nullable<char> GetComplianceType()
    {
      var result = GetAnyValue( "ComplianceType");
      if (string.IsNullOrEmpty(result)) return null;
      // Only a single character is accepted. A longer value gives null, so ComplianceType becomes
      // Nothing.
      return result.Length > 1 ? (char?)null : result.First();
    }

    /// <summary>
    /// Gets the country given by the country code tag. Otherwise tries to derive the country from the jurisdiction code
    /// </summary>
    [DataMember]
    public IDCardField<string> CountryCode
    {
      get
      {
        var value = GetAnyValue( "CountryCode" );
        // A CountryCode tag is returned as encoded without being checked. Any derived value is
        // marked inferred.
        if (!string.IsNullOrEmpty(value))
          return value.AsEncodedOrEmpty();

        var name = GetCountry();
        value = ISO3166Alpha3Converter.ToCode( name );

        // When the name has no code mapping but is itself a valid code, it is returned as
        // inferred.
        if (string.IsNullOrEmpty( value ) && !string.IsNullOrEmpty( name ) && ISO3166Alpha3Converter.IsValid( name ) )
          return name.AsInferredOrEmpty();

        return value.AsInferredOrEmpty();
      }
    }

    /// <summary>
    /// Gets the type of the document
    /// </summary>
    [DataMember]
    public IDCardField<string> DocumentType => GetDocumentType().AsInferredOrEmpty();

    /// <summary>
    /// Gets or sets the identifier of the parser.
    /// </summary>
    [DataMember]
    public IDCardField<Guid> ParserGuid { get; set; }

    /// <summary>
    /// Gets, or sets the specification that is being used.
    /// </summary>
    [DataMember]
    public IDCardField<string> Specification { get; set; }

    /// <summary>
    /// Gets the address of the holder's residence or mailing address.
    /// DAG	Maps to field DAG within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// POM    Maps to field POM within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> Address1
    {
      get
      {
        var address = GetAnyValue( "MailingAddress", "ResidenceAddress1");
        // An empty address is Nothing rather than an empty encoded value. The schema and the trim
        // run only on a non-empty address.
        if (string.IsNullOrEmpty(address)) return address.AsNothing();

        GetSchema()?.Address(this, ref address);

        // Leading and trailing name separators, such as '$', '^' or '/', are trimmed after the
        // schema has adjusted the address.
        return address.Trim( nameSeparators ).AsEncodedOrEmpty();
      }
    }

    /// <summary>
    /// Gets the address of the holder's residence or mailing address.
    /// DAH	Maps to field DAH within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// DB5	Maps to field POP within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> Address2
    {
      get
      {
        var address = GetAnyValue( "Address2", "MailingAddress2", "ResidenceAddress2");
        if (string.IsNullOrEmpty(address)) return address.AsNothing();

        GetSchema()?.Address(this, ref address);

        return address.Trim( nameSeparators ).AsEncodedOrEmpty();
      }
    }

    /// <summary>
    /// Returns the month, day, and year furnished by the holder as the holder's date of birth. Formatted as yyyyMMdd. 
    /// Maps to field DBB within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<DateTime?> Birthdate
    {
      get
      {
        var value = ParseDate(GetAnyValue( "Birthdate", "DateOfBirth"));

        // An unparseable or absent birthdate is Nothing. A parsed one is always marked encoded.
        return value != null ? IDCardField<DateTime?>.Encoded(value) : IDCardField<DateTime?>.Nothing();
      }
    }

    /// <summary>
    /// Maps to field DDA within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<DateTime?> CardRevisionDate
    {
      get { return ParseDate(GetAnyValue("CardRevisionDate")).AsEncodedOrNothing( dt => dt != null); }
    }

    /// <summary>
    /// Gets the address city of the holder's residence or mailing address.
    /// DAI	Maps to field DAI within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// GOA    Maps to field GOA within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> City => GetAnyValue( "MailingCity", "ResidenceCity").AsEncodedOrEmpty();

    /// <summary>
    /// Returns the vehicle class code of the holder's document. Replaced by VehicleClassCode.
    /// </summary>
    [DataMember]
    [Obsolete("Was replaced by VehicleClassCode in the standard")]
    public IDCardField<string> ClassificationCode => VehicleClassCode;

    /// <summary>
    /// Returns the fifth character of the JAA from the barcode data. 
    /// Maps to field DCX within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<char?> ComplianceType => GetComplianceType().AsEncodedOrNothing( e => e!= null);

    /// <summary>
    /// Gets the country given by the country code tag. Otherwise tries to derive the country from the jurisdiction code
    /// </summary>
    [DataMember]
    public IDCardField<string> Country => GetCountry().AsEncodedOrEmpty();

    /// <summary>
    /// Returns the definition of any endorsement codes found on the holder's document.
    /// Maps to field DCJ within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<string> EndorsementCodeDescription => GetAnyValue("JurisdictionSpecificEndorsementCodeDescription").AsEncodedOrEmpty();

    /// <summary>
    /// Returns any permitted endorsements on the holder's document.
    /// Maps to field DCD within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> EndorsementsCode => GetAnyValue( "StandardEndorsementCode", "EndorsementsCode" ).AsEncodedOrEmpty();

    /// <summary>
    /// Returns the month, day, and year of expiration for the holder's document. Formatted as yyyyMMdd. 
    /// Maps to field DBA within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<DateTime?> ExpirationDate
    {
      get
      {
        var value = ParseDate(GetAnyValue( "ExpirationDate", "CardExpirationDate"));
        return value.AsEncodedOrNothing( dt => dt != null );
      }
    }

    /// <summary>
    /// Indicates the eye color of the holder.
    /// Maps to field DAY within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> EyeColor => SELVARIA.AnsiD20.EyeColor.GetColor(GetAnyValue("EyeColor")).AsEncodedOrEmpty();

    /// <summary>
    /// Returns the first name of the holder.  Used to derive the person's secondary identifier.
    /// Maps to field DAC within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CNB Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> FirstName => GetFirstName();

    /// <summary>
    /// Gets the full name of this document holder
    /// </summary>
    [DataMember]
    public IDCardField<string> FullName
    {
      get
      {
        var fullName = GetAnyValue( "Name");
        // '$' and '@' become commas, and a single pass collapses ",," to ",". When Name is absent,
        // the full name is built from the other name properties and marked inferred.
        return !string.IsNullOrEmpty(fullName) ? Regex.Replace(fullName, @"[\$@]", ",").Replace(",,", ",").Trim(nameSeparators).AsEncodedOrEmpty() : $"{FirstName} {MiddleName} {LastName} {NameSuffix}".Trim().AsInferredOrEmpty();
      }
    }

    /// <summary>
    /// Returns the gender of the holder as a string value.
    /// Maps to field DBC within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CDM - Imperial Units	Maps to field CDM within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> Gender => GetGender().AsEncodedOrEmpty();

    /// <summary>
    /// Gets the standardized value that represents the hair color of the holder
    /// Maps to field DAZ with thin the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> HairColor
    {
      get
      {
        var hairColor = GetAnyValue( "HairColor");
        // An absent hair colour is Nothing. A value that is present is passed through the colour
        // lookup and marked encoded.
        return string.IsNullOrEmpty(hairColor) ? IDCardField<string>.Nothing() : SELVARIA.AnsiD20.HairColor.GetColor(hairColor).AsEncodedOrEmpty();
      }
    }

    /// <summary>
    /// Returns the month, day, and year of the expiration of any HazMat endorsement on the holder's document.
    /// Formatted as yyyyMMdd. 
    /// Maps to field DCT within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<DateTime?> HAZMATExpDate
    {
      get
      {
        var value = ParseDate(GetAnyValue("HAZMATEndorsementExpirationDate"));
        return value.AsEncodedOrNothing( dt => dt != null );
      }
    }

    /// <summary>
    /// Returns the holder's documented height that was measured by the DMV at the time of issuance.
    /// Maps to field DAU within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CDL - Metric Units	Maps to field CDL within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> Height => GetHeight().AsEncodedOrEmpty();

    /// <summary>
    /// Gets the issuer identification number
    /// </summary>
    [DataMember]
    public IDCardField<string> IIN
    {
      get
      {
        var iin = GetIIN();
        if (!string.IsNullOrEmpty(iin))
        {
          // An IIN tag is reported as encoded only if it appears in the IIN table. Otherwise the
          // IIN is inferred from the jurisdiction code when possible.
          if (_iinJurisdictionName.ContainsKey(iin))
            return iin.AsEncodedOrEmpty();
        }

        var jc = GetJC();
        if (!string.IsNullOrEmpty(jc))
        {
          if (_jciin.TryGetValue(jc, out var value))
            return value.AsInferredOrEmpty();
        }
        return IDCardField<string>.Nothing();
      }
    }

    /// <summary>
    /// Represents the month, day, and year of last origination, reissue, or re-print affecting the
    /// provisions of the AAMVA DL/ID Card Design standard. Formatted as yyyyMMdd. 
    /// Maps to field DDB within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<DateTime?> IssueDate
    {
      get
      {
        var value = ParseDate(GetAnyValue( "IssueDate", "CardIssueDate"));
        return value.AsEncodedOrNothing( dt => dt != null);
      }
    }

    /// <summary>
    /// Returns the jurisdiction code of the issuer, derived from the issuer identification number.
    /// </summary>
    [DataMember]
    public IDCardField<string> IssuedBy
    {
      get
      {
        // The issuer is always inferred through the IIN table, even when the IIN itself came from
        // the card.
        var iin = IIN.EncodedOrInferred().Return();
        if (iin != null)
        {
          if (_iinjc.TryGetValue(iin, out var value))
            return value.AsInferredOrEmpty();
        }
        return IDCardField<string>.Nothing();
      }
    }

    /// <summary>
    /// Gets the code for the jurisdiction represented
    /// </summary>
    [DataMember]
    public IDCardField<string> JurisdictionCode => GetJurisdictionCode().AsEncodedOrEmpty();

    /// <summary>
    /// Returns the family name of the holder.  Used to derive the person's primary identifier.
    /// Maps to field DCS within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CNA Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> LastName => GetLastName();

    /// <summary>
    /// Returns the license number of the document holder
    /// </summary>
    [DataMember]
    public IDCardField<string> LicenseNumber
    {
      get
      {
        var number = GetAnyValue("LicenseNumber", "CustomerIdNumber", "Cardholder", "PersonDesignatorIdentifier");
        // An empty number is Nothing and skips the schema. Tags are tried in order from
        // LicenseNumber to PersonDesignatorIdentifier.
        if (string.IsNullOrEmpty(number)) return number.AsNothing();

        GetSchema()?.LicenseNumber(this, ref number);

        return number.AsEncodedOrEmpty();
      }
    }

    /// <summary>
    /// Returns whether or not the holder's document is a limited duration.
    /// Maps to field DDD within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<bool?> LimitedDurationDocument
    {
      get { return IsLimitedDurationDocument().AsEncodedOrNothing( e => e != null); }
    }

    /// <summary>
    /// Returns any additional middle names of the holder.  Used to derive the person's middle identifier.
    /// Maps to field DAE within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CNC Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> MiddleName => GetMiddleName();

    /// <summary>
    /// Returns the name prefix as specified by the DMV. Used to derive the person's tertiary identifier.
    /// Maps to field DAB within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// N/A Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> NamePrefix
    {
      get
      {
        var prefix = GetAnyValue( "NamePrefix");
        if (string.IsNullOrEmpty(prefix)) return IDCardField<string>.Nothing();
        GetSchema()?.NamePrefix(this, ref prefix);
        return prefix.AsEncodedOrEmpty();
      }
    }

    /// <summary>
    /// Returns the name suffix as specified by the DMV. Used for XXX, XX, JR, SR, etc. 
    /// Maps to field DCU within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CNF Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> NameSuffix
    {
      get
      {
        Func<string, string> RemoveNoneSuffix = s => Regex.Replace(s, "NONE", "", RegexOptions.IgnoreCase);
        var suffix = GetAnyValue("NameSuffix");
        // "NONE" is removed wherever it appears in the suffix, in any case.
        if (!string.IsNullOrEmpty(suffix)) return RemoveNoneSuffix(suffix).AsEncodedOrEmpty();

        return RemoveNoneSuffix(GetSuffix()).AsInferredOrEmpty();
      }
    }

    /// <summary>
    /// Indicates whether or not the holder of the document is an organ donor.
    /// Maps to field DDK within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<bool?> OrganDonor
    {
      get { return IsOrganDonor().AsEncodedOrNothing( e => e != null); }
    }

    /// <summary>
    /// Returns the zip code portion of the mailing or residence address.
    /// Maps to field DAK within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// DAM    Maps to field POO within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> PostalCode
    {
      get
      {
        try
        {
          string postalCode = GetPostalCode();
          GetSchema()?.PostalCode(this, ref postalCode);
          return postalCode.AsEncodedOrEmpty();
        }
        catch
        {
          IDCardField<string>.Nothing();
        }
        return IDCardField<string>.Nothing();
      }
    }


    private string GetPostalCode()
    {
      // An explicit postal code tag, mailing first, wins. Only without one is the code taken from
      // the text that follows the city and jurisdiction at the end of the address line.
      var postalCode = GetAnyValue( "MailingPostalCode", "ResidencePostalCode");
      if (!string.IsNullOrEmpty( postalCode))
        return postalCode;

      var address = GetAnyValue( "MailingAddress", "ResidenceAddress1");
      var pattern = $"{City}\\s+{JurisdictionCode}" + @"\s+(?<postalCode>[\w\s]+)$";
      var match = Regex.Match(address, pattern);
      if (match.Success && match.Groups["postalCode"] != null)
      {
        postalCode = match.Groups["postalCode"].Value;
        return postalCode;
      }
      else
        return string.Empty;
    }

    /// <summary>
    /// Returns the string value that represents the ethnicity of the holder. This field is only partially populated.
    /// DCL	Maps to field DCL within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> Race
    {
      get { return GetAnyValue( "Race").AsEncodedOrEmpty(); }
    }

    /// <summary>
    /// Returns any restrictions on the holder's privilege or document.
    /// Maps to field DCB within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> RestrictionCode => GetAnyValue( "StandardRestrictionCode", "RestrictionCode" ).AsEncodedOrEmpty();

    /// <summary>
    /// Returns the definitions of any restriction codes found on the holder's document.
    /// Maps to field DCN within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<string> RestrictionCodeDescription => GetAnyValue("JurisdictionSpecificRestrictionCodeDescription").AsEncodedOrEmpty();
   
    /// <summary>
    /// Returns any supported class codes furnished by the DMV from the holder's document.
    /// Maps to field DCA within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<string> VehicleClassCode => GetAnyValue( "StandardVehicleClassification", "VehicleClass", "ClassificationCode" ).AsEncodedOrEmpty();

    /// <summary>
    /// Returns any supported class code descriptions populated by the DMV on the the holder's document.
    /// Maps to field DCQ within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    public IDCardField<string> VehicleClassCodeDescription => GetAnyValue("JurisdictionSpecificVehicleClassificationDescription").AsEncodedOrEmpty();

    /// <summary>
    /// Returns whether or not the holder is a veteran
    /// </summary>
    public IDCardField<bool?> Veteran
    {
      get { return IsVeteran().AsEncodedOrNothing( e => e != null); }
    }

    /// <summary>
    /// Returns the value representing the weight range of the holder.  It is represented in Kilograms (KG).
    /// Maps to field DAW within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CDN    Maps to field CDN within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> WeightKG
    {
      get
      {
        Func<string, string> rangeDescription = s =>
        {
          // Codes outside 0–9 map to an empty string. Non-numeric input throws, and the getter's
          // catch below turns that into Nothing.
          switch (Convert.ToInt32(s))
          {
            case 0:
              return "up to 31";
            case 1:
              return "32-45";
            case 2:
              return "46-59";
            case 3:
              return "60-70";
            case 4:
              return "71-86";
            case 5:
              return "87-100";
            case 6:
              return "101-113";
            case 7:
              return "114-127";
            case 8:
              return "128-145";
            case 9:
              return "146+";
            default:
              return string.Empty;
          }
        };
        try
        {
          // Sources are checked in order: pounds, then kilograms, then the coded range. Only the
          // first non-empty source is used.
          var lbs = GetAnyValue( "WeightLBS");
          if (!string.IsNullOrEmpty(lbs))
            return $"{Convert.ToInt32(lbs) / 2.2:0}".AsEncodedOrEmpty();

          var kg = GetAnyValue( "WeightKG");
          if (!string.IsNullOrEmpty(kg))
            return kg.AsEncodedOrEmpty();

          var range = GetAnyValue( "WeightRange");
          if (!string.IsNullOrEmpty(range))
            return rangeDescription(range).AsEncodedOrEmpty();
        }
        catch
        {
        }
        return IDCardField<string>.Nothing();
      }
    }

    /// <summary>
    /// Returns the value representing the weight range of the holder.  It is represented in Pounds (LBS).
    /// Maps to field: DAX within the AAMVA standard. Any fields included labeled N/A have no corresponding field.
    /// CDN    Maps to field CDN within the Canadian standard. Any fields included labeled N/A have no corresponding field.
    /// </summary>
    [DataMember]
    public IDCardField<string> WeightLBS
    {
      get
      {
        Func<string, string> rangeDescription = s =>
        {
          // A non-numeric range value throws here, and the getter's catch turns that into Nothing.
          // A numeric value outside 0–9 falls through to an empty string, which is still marked as
          // encoded.
          var i = Convert.ToInt32( s );
          switch (i)
          {
            case 0:
              return "up to 70";
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
              {
                // Buckets 1 to 7 are 30 lb wide and start at 71. For example, i = 1 gives
                // "71-100", i = 2 gives "101-130" and i = 7 gives "251-280". Bucket 8 is 40 lb
                // wide, and bucket 9 continues from there as "321+".
                var left = (decimal) ( ( i - 1 ) * 30 + 71 );
                var right = (decimal)( i * 30 + 70 );
                return $"{left}-{right}";
              }
            case 8:
              return "281-320";
            case 9:
              return "321+";
          }
          return string.Empty;
        };
        try
        {
          // Same order as WeightKG: pounds first, then kilograms, then the range code. Here the
          // pound value is returned unchanged.
          var lbs = GetAnyValue( "WeightLBS");
          if (!string.IsNullOrEmpty(lbs))
            return lbs.AsEncodedOrEmpty();

          var kg = GetAnyValue( "WeightKG");
          if (!string.IsNullOrEmpty(kg))
            return $"{Convert.ToInt32(kg) * 2.2:0}".AsEncodedOrEmpty();

          var range = GetAnyValue( "WeightRange");
          if (!string.IsNullOrEmpty(range))
            return rangeDescription(range).AsEncodedOrEmpty();
        }
        catch
        {
        }
        return IDCardField<string>.Nothing();
      }
    }
  }
}
