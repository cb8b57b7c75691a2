/*
 * Internal print contract that holds page size, orientation and a view class name, with one card
 * print call and two tournament print overloads.
 */
using System.Collections.Generic;
using System.Printing;
using TMApp.ViewModels;

namespace TMApp.Models.Print {
  internal interface IViewToPrint {
    PageMediaSizeName PageMediaSizeName { get; set; }
    PageOrientation PageOrientation { get; set; }
    string PrintViewClassName { get; set; }
    void PrintVsCard();
    void PrintTournament();
    void PrintTournament(List<KumiList> list);
  }
}
