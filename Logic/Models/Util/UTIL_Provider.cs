/*
 * Provider data that tracks edits. Each data property keeps its value in a private backing field.
 * The ids, user stamps and HasChange itself are plain properties. Validation errors come from
 * ValidatableModel.
 */
namespace Logic.Models.Util
{
    /// <summary>
    /// Setting any provider data (not the ids or user stamps) marks the provider as changed (HasChange).
    /// </summary>
    public class UTIL_Provider : ValidatableModel
    {
        public int Provider_ID { get; set; }
        public int IdUserCreated { get; set; }
        public int IdUserModified { get; set; }
        /// <summary>
        /// Assigning this property raises nothing. UTIL_ProviderManager.Map must set it after the
        /// data properties, because their setters turn it true.
        /// </summary>
        public bool HasChange { get; set; }

        /// <summary>
        /// Writing these backing fields directly skips HasChange; only the public setters mark a
        /// change.
        /// </summary>
        private string _providerName;
        private string _conceptCustom;
        private bool _isForeign;
        private bool _isAduanal;
        private bool _isServicios;
        private string _rfc;
        private double _discountMXN;
        private double _discountUSD;
        private string _bankName;
        private string _clabe;
        private string _bankNameUSD;
        private string _clabeUSD;
        private string _address;
        private string _description;

        /// <summary>
        /// No setter compares the old and new values, so reassigning the same name still sets
        /// HasChange, and nothing here lowers it again.
        /// </summary>
        public string ProviderName { get => _providerName; set { _providerName = value; HasChange = true; } }
        public string ConceptCustom { get => _conceptCustom; set { _conceptCustom = value; HasChange = true; } }
        public bool IsForeign { get => _isForeign; set { _isForeign = value; HasChange = true; } }
        public bool IsAduanal { get => _isAduanal; set { _isAduanal = value; HasChange = true; } }
        public bool IsServicios { get => _isServicios; set { _isServicios = value; HasChange = true; } }
        public string RFC { get => _rfc; set { _rfc = value; HasChange = true; } }
        public double DiscountMXN { get => _discountMXN; set { _discountMXN = value; HasChange = true; } }
        public double DiscountUSD { get => _discountUSD; set { _discountUSD = value; HasChange = true; } }
        public string BankName { get => _bankName; set { _bankName = value; HasChange = true; } }
        public string Clabe { get => _clabe; set { _clabe = value; HasChange = true; } }
        public string BankNameUSD { get => _bankNameUSD; set { _bankNameUSD = value; HasChange = true; } }
        public string ClabeUSD { get => _clabeUSD; set { _clabeUSD = value; HasChange = true; } }
        public string Address { get => _address; set { _address = value; HasChange = true; } }
        public string Description { get => _description; set { _description = value; HasChange = true; } }
    }
}
