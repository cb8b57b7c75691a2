/*
 * Declares the single entry point for printing a card from one IGameResult.
 */
namespace TMApp.Models.Print {
  public interface ICardPrint {
    void CardPrintStart(IGameResult gameResult);
  }
}
