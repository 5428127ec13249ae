namespace LanbeRel
{
    /// <summary>
    /// One line of an invoice in Faktura's grid. Number and Price are da-DK text such as "2,00".
    /// </summary>
    public class FakturaData
    {
        public string Produkt { get; set; }
        public string Number { get; set; }
        public string Price { get; set; }
    }
}
