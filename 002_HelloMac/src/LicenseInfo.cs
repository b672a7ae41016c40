/*
 * Fixed French texts for the application: a licence notice that grants broad rights but limits
 * sublicensing to non-commercial use, and a thank-you message. Both are static expression-bodied
 * properties built from concatenated literals. The class also holds one internal string constant.
 */
using System;

namespace Hello_Mac
{
    public static class LicenseInfo
    {
        /// <summary>
        /// Pieces are joined with no separator, so any space between words must sit inside a
        /// literal; paragraph breaks come only from the \n escapes.
        /// </summary>
        public static String LicenseText =>
            "\n" +
            "Open notes - Copyright © 2022-2024, Alex Morel (http://author.example)\n\nL’autorisation est accordée par les présentes, " +
            "à titre gratuit, à toute personne obtenant une copie de ce logiciel et des" +
            " fichiers de documentation associés (le « Logiciel »), d’utiliser le Logiciel sans restriction, " +
            "y compris, mais sans s’y limiter, les droits d’utiliser, de copier, de modifier, de fusionner, " +
            "de publier, de distribuer, de concéder en sous-licence (pour un usage NON COMMERCIAL) des copies du Logiciel, " +
            "et de permettre aux personnes à qui le Logiciel est fourni de le faire, sous réserve des conditions suivantes :\n" +
            "\n" +
            "L’avis de droit d’auteur ci-dessus et cet avis d’autorisation doivent être inclus dans toutes les copies ou parties substantielles du Logiciel.\n" +
            "\n" +
            "LE LOGICIEL EST FOURNI « EN L’ÉTAT », SANS GARANTIE D’AUCUNE SORTE, EXPRESSE OU IMPLICITE," +
            "Y COMPRIS, MAIS SANS S’Y LIMITER, LES GARANTIES DE QUALITÉ MARCHANDE, D’ADÉQUATION" +
            " À UN USAGE PARTICULIER ET D’ABSENCE DE CONTREFAÇON.\n" +
            "\n" +
            "EN AUCUN CAS, LES AUTEURS OU LES DÉTENTEURS DES DROITS D’AUTEUR NE PEUVENT ÊTRE TENUS RESPONSABLES DE TOUTE" +
            " RÉCLAMATION, DE TOUT DOMMAGE OU DE TOUTE AUTRE" +
            "RESPONSABILITÉ, QUE CE SOIT DANS LE CADRE D’UNE ACTION CONTRACTUELLE, DÉLICTUELLEOU AUTRE, " +
            "DÉCOULANT DU LOGICIEL OU DE L’UTILISATION OU D’AUTRES TRANSACTIONS DU LOGICIEL\n";

        /// <summary>
        /// Unlike LicenseText, this text does not end with a newline; its lines are split only by
        /// the \n escapes inside the literals.
        /// </summary>
        public static string MerciText =>
            "\n" +
            "Merci d'utiliser open notes !" +
            "\n" +
            "Cet outil n'aurait pas pu voir le jour sans le soutien et remarques des amis et proches\n" +
            "\n" +
            "Merci à Paul Girard d'avoir donné son macbook.\n" +
            "Merci à Marc et Léo d'avoir pris le temps de tester et transmmettre leurs remaruqes et suggestions.\n" +
            "Sans oublier les formidables gars de Xamarin qui ont fait les outils qui permettent d'écrire et utiliser le code c# sur Mac.";

        /// <summary>
        /// Settings key name kept internal, so only code in the same assembly can refer to it.
        /// </summary>
        internal const string __FirstRunKey = "firstRun";
    }
}
